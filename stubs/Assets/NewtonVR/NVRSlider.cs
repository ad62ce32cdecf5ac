// Replacement for the NewtonVR package (NVRSlider): a small working stand-in written from the game's calls.
using UnityEngine;

namespace NewtonVR
{
	/// <summary>
	/// A slider knob (this object) between StartPoint and EndPoint.
	/// </summary>
	public class NVRSlider : MonoBehaviour
	{
		public Transform StartPoint;
		public Transform EndPoint;

		/// <summary>
		/// Where the knob sits along the line: 0 at StartPoint, 1 at EndPoint.
		/// </summary>
		public float CurrentValue
		{
			get
			{
				Vector3 line = EndPoint.position - StartPoint.position;
				return Mathf.Clamp01(Vector3.Dot(transform.position - StartPoint.position, line) / line.sqrMagnitude);
			}
		}
	}
}
