// Replacement for the NewtonVR package (NVRButton): a small working stand-in written from the game's calls.
using UnityEngine;

namespace NewtonVR
{
	/// <summary>
	/// A push button: pushed while its Cap is more than DistanceToEngage from where it started;
	/// ButtonDown is true in the frame it becomes pushed.
	/// </summary>
	public class NVRButton : MonoBehaviour
	{
		public Transform Cap;
		public float DistanceToEngage = 0.075f;
		public bool ButtonDown;

		private Vector3 m_Rest;
		private bool m_WasPushed;

		private void Awake()
		{
			m_Rest = Cap.localPosition;
		}

		private void Update()
		{
			bool pushed = Vector3.Distance(Cap.localPosition, m_Rest) > DistanceToEngage;
			ButtonDown = pushed && !m_WasPushed;
			m_WasPushed = pushed;
		}
	}
}
