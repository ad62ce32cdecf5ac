// Replacement for Unity Standard Assets Vehicles/Car (CarUserControl): a small working stand-in written from the game's calls.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
	/// <summary>
	/// Marks a car the player drives with the package's controls; the game only removes it.
	/// </summary>
	public class CarUserControl : MonoBehaviour
	{
	}
}
