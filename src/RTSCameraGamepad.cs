/*
 * Drives an RtsCamera from gamepad axes each frame: zoom changes Distance unless the camera is
 * following, and rotate and tilt adjust Rotation and Tilt, scaled by speed and frame time.
 */
using UnityEngine;

public class RTSCameraGamepad : MonoBehaviour {

	private RtsCamera _rtsCamera;
	public float ZoomSpeed;
	public float RotateSpeed;
	public float TiltSpeed;

	// Use this for initialization
	void Start () {
		_rtsCamera = gameObject.GetComponent<RtsCamera> ();
	}
	
	// Update is called once per frame
	void Update () {

		if (!_rtsCamera.IsFollowing) {
			
			float zoom = Input.GetAxis ("Gamepad Zoom") + -Input.GetAxis ("Gamepad Zoom Out");

			_rtsCamera.Distance -= zoom * ZoomSpeed * Time.deltaTime;
				
		}
		
		float rotate = Input.GetAxis ("Gamepad Rotate");
		
		// Readings below 0.1 in either direction are zeroed as a dead zone.
		if (Mathf.Abs (rotate) < 0.1f) {
			
			rotate = 0f;
			
		}
		
		if (Mathf.Abs (rotate) > 0.1f) {
			
			// Active input keeps RotateTime 0.25 seconds ahead of now.
			_rtsCamera.RotateTime = Time.timeSinceLevelLoad + 0.25f;
			
		}
		
		_rtsCamera.Rotation += rotate * RotateSpeed * Time.deltaTime;
		
		float tilt = -Input.GetAxis ("Gamepad Tilt");
		
		if (Mathf.Abs (tilt) < 0.1f) {
			
			tilt = 0f;
			
		}
		
		if (Maximum_GameManager.Instance.InvertControls) {
			
			tilt *= -1f;
			
		}
		
		if (Mathf.Abs (tilt) > 0.1f) {
			
			_rtsCamera.TiltTime = Time.timeSinceLevelLoad + 0.25f;
			
		}
		
		_rtsCamera.Tilt -= tilt * TiltSpeed * Time.deltaTime;
		
	}
}
