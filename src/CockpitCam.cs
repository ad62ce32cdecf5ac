using UnityEngine;

/// <summary>
/// CockpitLook must sit on the same object, because Start fetches it with GetComponent and
/// FixedUpdate reads its rotations every physics step.
/// </summary>
[RequireComponent(typeof(CockpitLook))]

public class CockpitCam : MonoBehaviour {
	//This script attaches to a child object of the chopper for the cockpit camera, and it moves the camera according to what the
	//chopper is doing, called from the ChopperController script.// 
	
	public ChopperController chopperScript;//access the chopper so we can get rotations and speeds from it//
	
	//Below are used in the movement of the camera attachment//
	private float tiltAngle;
	private float rollAngle;
	private float camHeight;
	private float defCamHeight;
	private CockpitLook cockpitCamera;
	[HideInInspector]
	public bool freecam = false;//Used in FixedUpdate to choose how the camera rig rotates//
	private float RotationX;
	private float RotationY;
	public float tiltCameraMultiplier = 1.0f;
	public float shakeMultiplier = 1.0f;
	
	void Start () {
		//Get the initial values of the camera's transform on Y//
		camHeight = transform.localPosition.y;
		defCamHeight = transform.localPosition.y;
		//Access the free cam script//
		cockpitCamera = GetComponent<CockpitLook>();
	}
	
	/// <summary>
	/// Runs each physics step. The field of view eases toward three times the pitch angle, held
	/// within 60 to 85, so a pitch of 25 aims at 75 and any pitch under 20 stays at 60.
	/// </summary>
	void FixedUpdate () {
		//Get rotation information from the cockpit camera script//
		RotationX = cockpitCamera.rotationX;
		RotationY = cockpitCamera.rotationY;
		
		//FOV Lerping to feel like the chopper is going faster//
		GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, Mathf.Clamp(chopperScript.pitchAngle * 3, 60, 85), Time.deltaTime / 2);
		
		//Variables that affect the camera's rotation//
		tiltAngle = Mathf.Lerp(tiltAngle, Mathf.Clamp(chopperScript.gyro, -10, 10), Time.deltaTime);
		rollAngle = Mathf.Lerp(rollAngle, Mathf.Clamp(chopperScript.gyro, -10, 10), Time.deltaTime);
		
		//Rotate the camera rig based on which camera we are using//
		if(!freecam) {//Normal camera//
			// The yaw target is the gyro tilt, capped at 10 degrees either way before the
			// multiplier, plus the look offset from CockpitLook, which is 0 outside free look.
			Quaternion yawRotation = Quaternion.Euler(0.0f, tiltAngle * tiltCameraMultiplier + RotationX, 0.0f);
			transform.localRotation = Quaternion.Slerp (transform.localRotation, yawRotation, Time.deltaTime * 5);
			
			Quaternion pitchRollRotation = Quaternion.Euler(-RotationY, 0.0f, rollAngle * tiltCameraMultiplier);
			transform.localRotation = Quaternion.Slerp (transform.localRotation, pitchRollRotation, Time.deltaTime * 5);
		} else {//Free camera//
			Quaternion yawRotation = Quaternion.Euler(0.0f, RotationX, 0.0f);
			// Free look eases at a fifth of the normal rate and ignores the chopper's tilt.
			transform.localRotation = Quaternion.Slerp (transform.localRotation, yawRotation, Time.deltaTime);
			
			Quaternion pitchRollRotation = Quaternion.Euler(-RotationY, 0.0f, 0.0f);
			transform.localRotation = Quaternion.Slerp (transform.localRotation, pitchRollRotation, Time.deltaTime);
		}	
		
		// Vertical input moves the target height by up to 5 units times the multiplier.
		camHeight = Mathf.Lerp(camHeight, Input.GetAxis("Vertical") * 5 * tiltCameraMultiplier, Time.deltaTime / 2);
		//add some stutter to the cam movements//
		camHeight += chopperScript.airSpeed / 50 * chopperScript.pitchAngle / 50 * Random.Range(-0.1f, 0.1f);
		// Jitter grows with airspeed times pitch: at 100 speed and 25 pitch it is at most 2 x 0.5
		// x 0.1 = 0.1 per step. The height is eased from the default height, not the current one.
		transform.localPosition = new Vector3(transform.localPosition.x, Mathf.Lerp(defCamHeight, camHeight * shakeMultiplier, Time.deltaTime * 2), transform.localPosition.z);
		
		//Right Click the mouse to look around the chopper in flight for combat and other stuff//
		if(Input.GetMouseButton(1)) {
			// Flight input is off only while the right button is held, and both free look flags
			// are kept in step here.
			freecam = true;
			cockpitCamera.freeCam = true;
			chopperScript.inputEnabled = false;
		} else {
			freecam = false;
			cockpitCamera.freeCam = false;
			chopperScript.inputEnabled = true;
		}
	}
}
