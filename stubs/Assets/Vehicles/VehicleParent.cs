// Replacement for the Randomation vehicle physics package (VehicleParent, as the game changed it): a small working stand-in written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The vehicle's root: tows its trailer (spawned and hitched by LoadTowVehicle), holds the
/// e-brake on its wheels (a hitched trailer copies the towing vehicle's) and reports crashing while
/// anything but its wheels touches something.
/// </summary>
public class VehicleParent : MonoBehaviour
{
	public GameObject towVehicle;		// trailer prefab, with the Joint that hitches it
	public float ebrakeTorque = 2000f;	// brake torque per wheel at full e-brake

	[System.NonSerialized]
	public GameObject currentTow;
	[System.NonSerialized]
	public VehicleParent inputInherit;
	[System.NonSerialized]
	public bool crashing;

	public float ebrakeInput { get; private set; }
	bool ebraking;
	readonly List<Collider> touching = new List<Collider>();

	public void SetEbrake(float amount)
	{
		ebrakeInput = Mathf.Clamp01(amount);
	}

	/// <summary>
	/// Spawns the tow prefab and hitches it with the Joint it carries: the trailer is placed so the
	/// joint's anchor (on the trailer) meets its connectedAnchor (on this vehicle), then it is
	/// connected to this vehicle's Rigidbody and follows this vehicle's input.
	/// </summary>
	public void LoadTowVehicle()
	{
		if (towVehicle == null)
			return;
		currentTow = Instantiate(towVehicle, transform.position, transform.rotation);
		Joint hitch = currentTow.GetComponent<Joint>();
		currentTow.transform.position = transform.TransformPoint(hitch.connectedAnchor) - currentTow.transform.TransformVector(hitch.anchor);
		hitch.connectedBody = GetComponent<Rigidbody>();
		currentTow.GetComponent<VehicleParent>().inputInherit = this;
	}

	void FixedUpdate()
	{
		if (inputInherit != null)
			ebrakeInput = inputInherit.ebrakeInput;
		// The e-brake owns the wheels' brakes while on, and lets go of them once when released.
		if (ebrakeInput > 0 || ebraking)
		{
			foreach (WheelCollider wheel in GetComponentsInChildren<WheelCollider>())
				wheel.brakeTorque = ebrakeInput * ebrakeTorque;
		}
		ebraking = ebrakeInput > 0;
	}

	void OnCollisionEnter(Collision collision)
	{
		if (collision.contacts.Length > 0 && !(collision.contacts[0].thisCollider is WheelCollider))
		{
			touching.Add(collision.collider);
			crashing = true;
		}
	}

	void OnCollisionExit(Collision collision)
	{
		touching.Remove(collision.collider);
		crashing = touching.Count > 0;
	}
}
