using UnityEngine;

/// <summary>
/// Mouse control of the RtsCamera: with the right button held, "Mouse X" turns and "Mouse Y" tilts
/// it (scaled by the "MouseSens" setting, tilt inverted when the player asked); the scroll wheel
/// zooms.
/// </summary>
public class RtsCameraMouse : MonoBehaviour
{
	public float ZoomSpeed = 20f;
	public float RotateSpeed = 1f;
	public float TiltSpeed = 1f;

	private RtsCamera _rtsCamera;

	void Start()
	{
		_rtsCamera = GetComponent<RtsCamera>();
	}

	void Update()
	{
		_rtsCamera.Distance -= Input.GetAxis("Mouse ScrollWheel") * ZoomSpeed;

		if (!Input.GetMouseButton(1))
		{
			return;
		}
		float sensitivity = PlayerPrefs.GetFloat("MouseSens", 5);
		float rotate = Input.GetAxis("Mouse X") * sensitivity;
		float tilt = -Input.GetAxis("Mouse Y") * sensitivity;
		if (Maximum_GameManager.Instance.InvertControls)
		{
			tilt *= -1f;
		}
		// Keeps the follow-behind easing off while the player turns the camera.
		if (rotate != 0)
		{
			_rtsCamera.RotateTime = Time.timeSinceLevelLoad + 0.25f;
		}
		if (tilt != 0)
		{
			_rtsCamera.TiltTime = Time.timeSinceLevelLoad + 0.25f;
		}
		_rtsCamera.Rotation += rotate * RotateSpeed;
		_rtsCamera.Tilt -= tilt * TiltSpeed;
	}
}
