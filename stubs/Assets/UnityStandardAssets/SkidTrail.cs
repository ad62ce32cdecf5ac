// Replacement for Unity Standard Assets Vehicles/Car (SkidTrail): a small working stand-in written from the game's calls.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
	/// <summary>
	/// Marks a wheel's skid-mark trail object; the game only finds these to switch them off.
	/// </summary>
	public class SkidTrail : MonoBehaviour
	{
	}
}
