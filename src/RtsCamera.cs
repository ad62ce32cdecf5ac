using UnityEngine;

/// <summary>
/// The orbit camera of RTS mode. It circles LookAt at Distance, tilted down by Tilt and turned by
/// Rotation; while it follows an Entity, LookAt moves with it and Rotation eases in behind it.
/// RtsCameraKeys, RtsCameraMouse and RTSCameraGamepad on the same object drive it.
/// </summary>
public class RtsCamera : MonoBehaviour
{
	private const float MinDistance = 2f;
	private const float MinTilt = 5f;
	private const float MaxTilt = 85f;

	public static RtsCamera Instance;

	/// <summary>
	/// Pivot that sits on LookAt (made in Awake when none is set).
	/// </summary>
	public Transform CameraTarget;
	public Vector3 LookAt;
	public Vector3 MinBounds = new Vector3(-100, -100, -100);
	public Vector3 MaxBounds = new Vector3(100, 100, 100);
	public float Distance = 40f;
	public float MaxDistance = 100f;
	public float Tilt = 45f;
	public float Rotation;
	/// <summary>
	/// The input scripts push these a moment ahead while the player turns or tilts; until
	/// Time.timeSinceLevelLoad passes RotateTime, following behind leaves Rotation alone.
	/// </summary>
	public float RotateTime;
	public float TiltTime;
	public bool FollowBehind = true;
	/// <summary>
	/// Share of the gap to the followed yaw closed each frame (0 keeps Rotation as it is).
	/// </summary>
	public float FollowBehindSpeed = 0.2f;
	public bool FollowBehindRotation = true;

	internal Transform _followTarget;

	public Transform FollowTarget
	{
		get { return _followTarget; }
	}

	public bool IsFollowing
	{
		get { return _followTarget != null; }
	}

	void Awake()
	{
		Instance = this;
		if (CameraTarget == null)
		{
			CameraTarget = new GameObject("CameraTarget").transform;
			CameraTarget.parent = transform;
		}
	}

	/// <summary>
	/// Starts following the Entity on target and tells it that it is now player controlled.
	/// </summary>
	public void Follow(Transform target)
	{
		_followTarget = target;
		target.GetComponent<Entity>().OnFollow();
	}

	public void EndFollow()
	{
		_followTarget.GetComponent<Entity>().OnEndFollow();
		_followTarget = null;
		Engine.Instance.EndFollow();
	}

	void LateUpdate()
	{
		if (IsFollowing)
		{
			LookAt = _followTarget.position;
			if (FollowBehind && FollowBehindRotation && Time.timeSinceLevelLoad > RotateTime)
			{
				Rotation = Mathf.LerpAngle(Rotation, _followTarget.eulerAngles.y, FollowBehindSpeed);
			}
		}
		LookAt = Vector3.Max(MinBounds, Vector3.Min(MaxBounds, LookAt));
		Distance = Mathf.Clamp(Distance, MinDistance, MaxDistance);
		Tilt = Mathf.Clamp(Tilt, MinTilt, MaxTilt);

		Quaternion orbit = Quaternion.Euler(Tilt, Rotation, 0);
		transform.position = LookAt + orbit * Vector3.back * Distance;
		transform.rotation = orbit;
		CameraTarget.position = LookAt;
	}
}
