// Replacement for Unity Standard Assets Vehicles/Car (CarAudio): a small working stand-in written from the game's calls.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
	/// <summary>
	/// Engine sound: loops highAccelClip on its own AudioSource, its pitch rising with the car's
	/// share of its top speed.
	/// </summary>
	[RequireComponent(typeof(CarController))]
	public class CarAudio : MonoBehaviour
	{
		public AudioClip highAccelClip;
		public float lowPitchMin = 1f;
		public float lowPitchMax = 6f;

		private CarController m_CarController;
		private AudioSource m_Source;

		private void Start()
		{
			m_CarController = GetComponent<CarController>();
			m_Source = gameObject.AddComponent<AudioSource>();
			m_Source.clip = highAccelClip;
			m_Source.loop = true;
			m_Source.Play();
		}

		private void Update()
		{
			m_Source.pitch = Mathf.Lerp(lowPitchMin, lowPitchMax, m_CarController.CurrentSpeed / m_CarController.MaxSpeed);
		}

		private void OnDestroy()
		{
			if (m_Source != null)
			{
				Destroy(m_Source);
			}
		}
	}
}
