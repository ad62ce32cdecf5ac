// Replacement for Unity Standard Assets Vehicles/Car (CarAudio): a small working stand-in written from the game's calls.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
	/// <summary>
	/// Marks a car with the package's engine sound; the game only removes it.
	/// </summary>
	public class CarAudio : MonoBehaviour
	{
	}
}
