// Replacement for the NewtonVR package (NVRPlayer): a small working stand-in written from the game's calls.
using UnityEngine;

namespace NewtonVR
{
	/// <summary>
	/// The VR player's rig root; moving it moves the player.
	/// </summary>
	public class NVRPlayer : MonoBehaviour
	{
		public static NVRPlayer Instance;

		private void Awake()
		{
			Instance = this;
		}
	}
}
