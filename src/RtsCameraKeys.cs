using UnityEngine;

/// <summary>
/// Pans the RtsCamera's LookAt with "Horizontal"/"Vertical" along the camera's yaw while it follows
/// nothing.
/// </summary>
public class RtsCameraKeys : MonoBehaviour
{
	public float MoveSpeed = 30f;

	private RtsCamera _rtsCamera;

	void Start()
	{
		_rtsCamera = GetComponent<RtsCamera>();
	}

	void Update()
	{
		if (_rtsCamera.IsFollowing)
		{
			return;
		}
		Vector3 move = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
		_rtsCamera.LookAt += Quaternion.Euler(0, _rtsCamera.Rotation, 0) * move * MoveSpeed * Time.deltaTime;
	}
}
