// Replacement for Unity Standard Assets Vehicles/Car (CarController, with the game's changes): a small working stand-in written from the game's calls.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
	/// <summary>
	/// Drives the car's wheel colliders (the ones under it): engine torque on every wheel up to what
	/// the tyres grip (m_SlipLimit of the car's weight), the foot brake braking while rolling
	/// forward and reversing otherwise, the handbrake on the rear wheels, steering on the front
	/// wheels, and the speed kept under MaxSpeed. Speeds are in miles per hour.
	/// </summary>
	[RequireComponent(typeof(Rigidbody))]
	public class CarController : MonoBehaviour
	{
		const float MetresPerSecondToMph = 2.23693629f;

		[SerializeField] private float m_MaximumSteerAngle = 25f;
		[SerializeField] private float m_Topspeed = 200f;
		[SerializeField] private float m_BrakeTorque = 20000f;
		[SerializeField] private float m_MaxHandbrakeTorque = 100000000f;
		public float m_FullTorqueOverAllWheels = 2500f;
		public float m_ReverseTorque = 500f;
		public float m_SlipLimit = 0.4f;
		public float originalReverseTorque;
		public float originalFullTorque;

		private Rigidbody m_Rigidbody;
		private WheelCollider[] m_WheelColliders;
		private bool m_Stopping;

		public float CurrentSpeed
		{
			get { return m_Rigidbody.velocity.magnitude * MetresPerSecondToMph; }
		}

		public float MaxSpeed
		{
			get { return m_Topspeed; }
		}

		private void Awake()
		{
			m_Rigidbody = GetComponent<Rigidbody>();
			m_WheelColliders = GetComponentsInChildren<WheelCollider>();
		}

		private void OnEnable()
		{
			m_Stopping = false;
		}

		public void ChangeMaxSpeed(float speed)
		{
			m_Topspeed = speed;
		}

		/// <summary>
		/// Brakes every wheel until the car stands, then turns the controller off with the brakes
		/// left on (enabling it again ends the braking).
		/// </summary>
		public void Disable()
		{
			m_Stopping = true;
		}

		private void FixedUpdate()
		{
			if (!m_Stopping)
			{
				return;
			}
			foreach (WheelCollider wheel in m_WheelColliders)
			{
				wheel.motorTorque = 0f;
				wheel.brakeTorque = m_BrakeTorque;
			}
			if (CurrentSpeed < 0.5f)
			{
				enabled = false;
			}
		}

		/// <summary>
		/// One fixed step of driving: steering -1..1 (right positive), accel 0..1, footbrake -1..0,
		/// handbrake 0..1.
		/// </summary>
		public void Move(float steering, float accel, float footbrake, float handbrake)
		{
			steering = Mathf.Clamp(steering, -1f, 1f);
			accel = Mathf.Clamp(accel, 0f, 1f);
			footbrake = -1f * Mathf.Clamp(footbrake, -1f, 0f);
			handbrake = Mathf.Clamp(handbrake, 0f, 1f);
			bool rollingForward = CurrentSpeed > 5f && Vector3.Angle(transform.forward, m_Rigidbody.velocity) < 50f;
			foreach (WheelCollider wheel in m_WheelColliders)
			{
				bool front = transform.InverseTransformPoint(wheel.transform.TransformPoint(wheel.center)).z > 0f;
				float grip = m_Rigidbody.mass * Physics.gravity.magnitude * m_SlipLimit * wheel.radius / m_WheelColliders.Length;
				wheel.steerAngle = front ? steering * m_MaximumSteerAngle : 0f;
				wheel.motorTorque = Mathf.Min(accel * m_FullTorqueOverAllWheels / m_WheelColliders.Length, grip);
				wheel.brakeTorque = rollingForward ? m_BrakeTorque * footbrake : 0f;
				if (!rollingForward && footbrake > 0f)
				{
					wheel.motorTorque = -m_ReverseTorque * footbrake;
				}
				if (!front && handbrake > 0f)
				{
					wheel.brakeTorque = handbrake * m_MaxHandbrakeTorque;
				}
			}
			if (CurrentSpeed > m_Topspeed)
			{
				m_Rigidbody.velocity = m_Topspeed / MetresPerSecondToMph * m_Rigidbody.velocity.normalized;
			}
		}
	}
}
