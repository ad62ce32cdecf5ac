// Replacement for the NewtonVR package (NVRSwitch): a small working stand-in written from the game's calls.
using UnityEngine;

namespace NewtonVR
{
	/// <summary>
	/// A rocker switch (this object) hinged about its local x axis: on while tipped forward.
	/// </summary>
	public class NVRSwitch : MonoBehaviour
	{
		public bool CurrentState
		{
			get
			{
				Vector3 up = transform.localRotation * Vector3.up;
				return up.z > 0f;
			}
		}
	}
}
