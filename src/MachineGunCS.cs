/*
 * Spins a gun barrel up while the fire button or gamepad trigger is held and down when it is
 * released. The gun fires once the spin is near full speed, at most once per fireRate seconds.
 * Every physics step it also aims the laser line and tracer particles from the muzzle toward the
 * parent RobotEntity's lookPoint.
 */
using UnityEngine;

public class MachineGunCS : MonoBehaviour {
	public float maximumTorque = 60.0f;
	public Transform gunPipe;
	public GameObject muzzleFlash;
	public ParticleSystem bulletTracer;
	public GameObject bulletobject;
	public float fireRate = 0.08f;
	private float currentTorque;
	private float difference;
	private float NextShot;
	public LineRenderer LaserLine;
	private RobotEntity Robot;

	// Use this for initialization
	void Start () {
		Robot = GetComponentInParent<RobotEntity>();
	}
	
	void FixedUpdate () {
	
		if(Input.GetButton("Firegun") || Input.GetAxis("Firegun Gamepad") > 0.1f)
		{
			// Closes a fraction of the gap to maximumTorque each step, so shots start only once
			// torque reaches maximumTorque minus 10, which is 50 with the default 60.
			currentTorque = Mathf.Lerp(currentTorque, maximumTorque, Time.deltaTime * 4);
			transform.Rotate(Vector3.forward * currentTorque);

			if(currentTorque >= maximumTorque-10 && NextShot < Time.timeSinceLevelLoad)
				Shoot();
		}
		else
		{
			currentTorque = Mathf.Lerp(currentTorque, 0, Time.deltaTime);
			transform.Rotate(Vector3.forward * currentTorque);
		}

		LaserLine.SetPosition(0, gunPipe.position);
		LaserLine.SetPosition(1, Robot.lookPoint);
		
		bulletTracer.transform.rotation = Quaternion.LookRotation( Robot.lookPoint - gunPipe.position );
	}

	void Shoot()
	{
		NextShot = Time.timeSinceLevelLoad + fireRate;

		// create the muzzle flash
		if(muzzleFlash)
		{
			GameObject flash = Instantiate(muzzleFlash, gunPipe.position, gunPipe.rotation);
			Destroy(flash, 0.05f);
		}
		
		Quaternion rotation = Quaternion.LookRotation( Robot.lookPoint - gunPipe.position );

		// create bullet
		if(bulletobject != null)
		{
			GameObject bullet = Instantiate(bulletobject, gunPipe.position, rotation);
		}
		
		// shoot bullet
		bulletTracer.Emit(1);
	}


}
