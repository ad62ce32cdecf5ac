/*
 * Flies a Rigidbody as a simple plane from keyboard input. FixedUpdate reads forward speed,
 * applies the stored thrust, then changes thrust from the throttle and brake keys, so a key press
 * acts on the next step. Update caps thrust, adds lift and clamps thrust at zero, sharing thrust,
 * trueSpeed and mass.
 */
using UnityEngine;

public class AirPlane : MonoBehaviour {
	public AudioClip JetClip;
	
	private float liftOffSpeed = 15.0f;
	private float maxSpeed = 25.0f;
	private float liftForce = 100.0f;
	
	private float acceleration = 40.0f;
	private float deceleration = 40.0f;
	private float thrust = 0.0f;
	
	private float rollSpeed = 75.0f;
	private float altSpeed = 60.0f;
	private float yawSpeed = 70.0f;
	
	private float trueSpeed;
	
	private string pitchUpKey = "s";
	private string pitchDownKey = "w";
	private string yawLeftKey = "a";
	private string yawRightKey = "d";
	private string brakeKey = "space";
	private string accelerationKey = "up";
	
	private float mass;

	
	private AudioSource JetAudioSource;
	
	private Entity Ent;
	
	void OnExit()
	{ JetAudioSource.Stop(); }	
	
	void Start(){
		JetAudioSource = UISounds.CreateAudioSource (transform, JetClip, true);
		JetAudioSource.spatialBlend = 0;
		
		// Entity is optional; without it OnExit never runs and the looping jet sound keeps
		// playing.
		Ent = GetComponent<Entity> ();
		if((Ent != null))
		{ Ent.OnExit += OnExit; }
	}
	
	
	void Update(){
		
		mass = GetComponent<Rigidbody>().mass;
		
		if (trueSpeed > maxSpeed) {
			// FixedUpdate sets drag to 2, so with mass 1 thrust is reset to 25 * 1 * 2 = 50.
			thrust =  maxSpeed * mass * GetComponent<Rigidbody>().drag;
		}
		
		if (trueSpeed >= liftOffSpeed) {
			// Update runs more or less often than the physics step, so each frame adds its share of
			// one step's lift.
			GetComponent<Rigidbody>().AddRelativeForce((Vector3.up * liftForce * mass * GetComponent<Rigidbody>().drag) * Time.deltaTime / Time.fixedDeltaTime);
		}
		
		if(!Input.GetKey(accelerationKey) && trueSpeed > 50.0f) {
			thrust -= 2 * Time.deltaTime * mass * GetComponent<Rigidbody>().drag;
		}
		
		if(thrust < 0) {
			// Braking in FixedUpdate can overshoot below zero; this clamp brings thrust back.
			thrust = 0;
		}
	}
	
	void FixedUpdate() {
		GetComponent<Rigidbody>().angularDrag = 4.0f;
		GetComponent<Rigidbody>().drag = 2.0f;
		
		// Only the velocity along the plane's own forward axis counts, so sliding sideways or
		// backward adds nothing.
		trueSpeed = transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity).z;
		GetComponent<Rigidbody>().AddRelativeForce(0, 0, thrust);
		
		if(Input.GetKey(accelerationKey)) {
			// Inside FixedUpdate deltaTime is the fixed step; at 0.02 s, mass 1 and drag 2 each
			// step adds 1.6.
			thrust += acceleration * Time.deltaTime * mass * GetComponent<Rigidbody>().drag;
		}
		
		if(Input.GetKey(brakeKey) && thrust > 0) {
			thrust -= deceleration * Time.deltaTime * mass * GetComponent<Rigidbody>().drag;
		}
		
		Debug.Log("thrusting: " + thrust + " Force:" + GetComponent<Rigidbody>().velocity + " speed:" + trueSpeed );
		
		// Pitch needs 15 units of forward speed, while yaw needs only 1.
		if(Input.GetKey(pitchUpKey) && trueSpeed >= 15.0f) {
			GetComponent<Rigidbody>().AddRelativeTorque((-altSpeed * mass), 0,0);
		}
		
		if(Input.GetKey(pitchDownKey) && trueSpeed >= 15.0f) {
			GetComponent<Rigidbody>().AddRelativeTorque((altSpeed * mass), 0, 0);
		}
		
		if(Input.GetKey(yawLeftKey) && trueSpeed >= 1.0f) {
			GetComponent<Rigidbody>().AddRelativeTorque(0, -yawSpeed * mass, 0);
		}
		
		if(Input.GetKey(yawRightKey) && trueSpeed >= 1.0f) {
			GetComponent<Rigidbody>().AddRelativeTorque(0, yawSpeed * mass, 0);
		}
	}
}
