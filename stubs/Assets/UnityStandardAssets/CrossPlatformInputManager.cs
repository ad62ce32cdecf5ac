// Replacement for Unity Standard Assets CrossPlatformInput (CrossPlatformInputManager): a small working stand-in written from the game's calls.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
	/// <summary>
	/// Input read through one place; on a desktop it is the Input manager's axes.
	/// </summary>
	public static class CrossPlatformInputManager
	{
		public static float GetAxis(string name)
		{
			return Input.GetAxis(name);
		}
	}
}
