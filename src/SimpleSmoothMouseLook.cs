using UnityEngine;

/// <summary>
/// Smoothed mouse look for the first-person camera: "Mouse X"/"Mouse Y" turn it away from the
/// orientation taken by Reset, pitch kept within ClampPitch. The cursor is locked while it runs.
/// </summary>
public class SimpleSmoothMouseLook : MonoBehaviour
{
	public float Sensitivity = 2f;
	/// <summary>
	/// Each frame the view closes 1 / Smoothing of the gap to where the mouse points.
	/// </summary>
	public float Smoothing = 3f;
	public float ClampPitch = 80f;

	private Quaternion baseRotation = Quaternion.identity;
	private Vector2 targetLook;
	private Vector2 smoothLook;

	/// <summary>
	/// Takes the current orientation as the straight-ahead one.
	/// </summary>
	public void Reset()
	{
		baseRotation = transform.localRotation;
		targetLook = Vector2.zero;
		smoothLook = Vector2.zero;
	}

	void OnEnable()
	{
		Screen.lockCursor = true;
	}

	void Update()
	{
		targetLook.x += Input.GetAxis("Mouse X") * Sensitivity;
		targetLook.y = Mathf.Clamp(targetLook.y + Input.GetAxis("Mouse Y") * Sensitivity, -ClampPitch, ClampPitch);
		smoothLook = Vector2.Lerp(smoothLook, targetLook, 1f / Smoothing);
		transform.localRotation = baseRotation * Quaternion.Euler(-smoothLook.y, smoothLook.x, 0);
	}
}
