// Replacement for Unity Standard Assets Vehicles/Car (CarAIControl): a small working stand-in written from the game's calls.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
	/// <summary>
	/// Drives its CarController toward m_Target like a player would: steers toward it and holds
	/// the throttle, slowing as it nears it, braking to rest once within m_ReachTargetThreshold.
	/// </summary>
	[RequireComponent(typeof(CarController))]
	public class CarAIControl : MonoBehaviour
	{
		[SerializeField] private Transform m_Target;
		[SerializeField] private float m_SteerSensitivity = 0.05f;
		[SerializeField] private float m_ReachTargetThreshold = 2f;

		private CarController m_CarController;

		private void Awake()
		{
			m_CarController = GetComponent<CarController>();
		}

		private void FixedUpdate()
		{
			if (m_Target == null || Vector3.Distance(transform.position, m_Target.position) < m_ReachTargetThreshold)
			{
				m_CarController.Move(0f, 0f, -1f, 1f);
				return;
			}
			Vector3 local = transform.InverseTransformPoint(m_Target.position);
			float steer = Mathf.Clamp(Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg * m_SteerSensitivity, -1f, 1f);
			float accel = Mathf.Clamp01(local.magnitude / 20f);
			m_CarController.Move(steer, accel, accel, 0f);
		}
	}
}
