// Replacement for Unity Standard Assets Vehicles/Car (CarAIControl): a small working stand-in written from the game's calls.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
	/// <summary>
	/// Marks a car driven by the package's AI; the game only looks it up (Max_CarAIControl).
	/// </summary>
	public class CarAIControl : MonoBehaviour
	{
	}
}
