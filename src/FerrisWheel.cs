/*
 * Drives a rolling ferris wheel with physics forces from player input. Each physics step rebuilds
 * directionHelper at the wheel's position, yawed to the wheel's heading and rolled to its lean.
 * The forward force and a balancing torque that rights small tilts both take their axes from the
 * helper. Enabling the component deals 50 damage to ferrisWheelBase when one is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


using UnityStandardAssets.CrossPlatformInput;

public class FerrisWheel : MonoBehaviour
{
	[Header("Settings")]
	public GameObject directionHelper;

	public DestroyIt.Destructible ferrisWheelBase;

	[Header("FX")]
	public AudioSource circusThemeLoop;

	public List<HingeJoint> baseHinges = new List<HingeJoint>();
	[Header("Settings")]
	public float turnMovePower = 1.5f;
	public float forwardMovePower = 2;
	public float turnPower = 1;
	public float extraGravity = 1;

	[Header("Balance Fixing")]
	[Range(0, 180)]
	public float maxfixAngle = 45f;
	public float fixPower = 0.15f;

	private Rigidbody rbody;
	private Entity entity;

	void Start()
	{
		rbody = GetComponent<Rigidbody>();
		entity = GetComponent<Entity>();
	}

	void OnEnable()
	{
		if (ferrisWheelBase != null)
		{
			ferrisWheelBase.ApplyDamage(50);
		}
	}

	void FixedUpdate()
	{
		// Yaw only: with the wheel's right along world +X, the angle is 90, so the helper ends up
		// facing world forward.
		directionHelper.transform.rotation = Quaternion.AngleAxis(ValbeMex.GetSignedAngle(Vector3.forward, transform.right, Vector3.up) - 90, Vector3.up);

		// This runs after the yaw so that it rolls about the helper's new forward axis until the
		// helper's right matches the wheel's right.
		directionHelper.transform.rotation = Quaternion.AngleAxis(ValbeMex.GetSignedAngle(directionHelper.transform.right, transform.right, directionHelper.transform.forward), directionHelper.transform.forward) * directionHelper.transform.rotation;

		directionHelper.transform.position = transform.position;

		// Controls
		float rStickH = CrossPlatformInputManager.GetAxis("Horizontal");
		float rStickV = CrossPlatformInputManager.GetAxis("Vertical");

		if (Engine.Instance.GamepadMode)
		{
			rStickV = CrossPlatformInputManager.GetAxis("Gamepad Accelerate") - CrossPlatformInputManager.GetAxis("Gamepad Reverse");
		}
		//########################Rotation
		rbody.AddTorque(Vector3.up * rStickH * turnPower, ForceMode.VelocityChange);

		float tiltAngle = ValbeMex.GetSignedAngle(Vector3.up, directionHelper.transform.up, -directionHelper.transform.forward);
			// The correction is proportional and cuts out past maxfixAngle. For example, a 30
			// degree tilt times 0.15 gives 4.5, while a 60 degree tilt gets nothing.
			rbody.AddTorque(directionHelper.transform.forward * (Mathf.Abs(tiltAngle) <= maxfixAngle ? tiltAngle * fixPower : 0), ForceMode.VelocityChange);
			
		// Vertical input spins the wheel about its local X axis: 95% of turnMovePower as a
		// mass-independent velocity change, and 5% below as a mass-scaled impulse.
		rbody.AddRelativeTorque(rStickV * turnMovePower * 0.95f, 0, 0, ForceMode.VelocityChange);
		
		rbody.AddForce(rStickV * forwardMovePower * directionHelper.transform.forward, ForceMode.VelocityChange);
		
		rbody.AddRelativeTorque(rStickV * turnMovePower * 0.05f, 0, 0, ForceMode.Impulse);
		
		// VelocityChange makes the extra pull the same for any mass.
		rbody.AddForce(Vector3.down * extraGravity, ForceMode.VelocityChange);
	}
}
