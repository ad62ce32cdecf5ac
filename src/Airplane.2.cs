using UnityEngine;

public class Airplane : MonoBehaviour {
	[System.NonSerialized]
	public Rigidbody rbody;
	private float targetRoll;

	[Header("Settings")]
	public float accelPower = 20;
	[Space(10)]
	[Range(0f,1f)]
	public float maxRoll = 0.5f;
	public float rollPower = 20f;
	public float turnPower = 200f;
	
	// Use this for initialization
	void Start() {
		rbody = GetComponent<Rigidbody>();
	}
	
	void FixedUpdate() {
		//read inputs
		bool accelerate = Input.GetButton("Fire1");
		float horizontal = Input.GetAxis("Horizontal");
		float vertical = Input.GetAxis("Vertical");

		//acceleration
		rbody.AddForce(transform.forward * (accelerate ? 1 : 0) * accelPower, ForceMode.Acceleration);

		//banking
		if(horizontal != 0)
			targetRoll = Mathf.Clamp(Mathf.Sign(transform.localRotation.z) * ValbeMex.SineOut(0, maxRoll, Mathf.Abs(transform.localRotation.z), maxRoll) - horizontal, -maxRoll, maxRoll);
		else
			targetRoll = 0;
		
		// Yaw turns about world up, not the plane's up, so heading changes ignore bank.
		rbody.AddTorque(0, horizontal * turnPower, 0, ForceMode.Acceleration);
		// Signed angle about the nose from the target-roll up to the current up; its sign sets
		// which way to roll. targetRoll is a rotation's z component, so its bank is 2 asin(z).
		float turnAngle = ValbeMex.GetSignedAngle(Quaternion.AngleAxis(2 * Mathf.Asin(targetRoll) * Mathf.Rad2Deg, transform.forward) * Vector3.up, transform.up, transform.forward);
		rbody.AddRelativeTorque(vertical * turnPower, 0, -Mathf.Sign(turnAngle) * ValbeMex.SineOut(0, rollPower, Mathf.Abs(turnAngle), 180), ForceMode.Acceleration);
	}
}
