// Replacement for Unity Standard Assets Vehicles/Car (CarUserControl): a small working stand-in written from the game's calls.
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace UnityStandardAssets.Vehicles.Car
{
	/// <summary>
	/// The player's driving: "Horizontal" steers, "Vertical" accelerates (positive) or brakes and
	/// reverses (negative), "Jump" pulls the handbrake.
	/// </summary>
	[RequireComponent(typeof(CarController))]
	public class CarUserControl : MonoBehaviour
	{
		private CarController m_Car;

		private void Awake()
		{
			m_Car = GetComponent<CarController>();
		}

		private void FixedUpdate()
		{
			float h = CrossPlatformInputManager.GetAxis("Horizontal");
			float v = CrossPlatformInputManager.GetAxis("Vertical");
			float handbrake = CrossPlatformInputManager.GetAxis("Jump");
			m_Car.Move(h, v, v, handbrake);
		}
	}
}
