/*
 * Turns the object to face the main camera but keeps only the pitch of that turn. Every
 * imageSwapDelay seconds it steps a frame index, wrapping it to 0 at the end, and shows only that
 * entry of frames.
 */
using UnityEngine;

public class CryVFX : MonoBehaviour {
	[Header("Settings")]
	public GameObject[] frames;
	public int frame;
	private float imageSwapTimer;
	public float imageSwapDelay = 0.2f;

	// Use this for initialization
	void Start () {
		
	}

	void LateUpdate() {
		transform.LookAt(Camera.main.transform.position);
		// Yaw is pinned to 90 and roll to 0, so only the tilt of the LookAt survives.
		transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles.x, 90, 0);

		if (imageSwapTimer < Time.time)
		{
			imageSwapTimer = Time.time + imageSwapDelay;
			frame++;
			if (frame >= frames.Length)
			{
				frame = 0;
			}
			for (int i = 0; i < frames.Length; i++)
			{
				if (frame == i)
				{
					frames[i].SetActive(true);
				}
				else
				{
					frames[i].SetActive(false);
				}
			}
		}
	}
}
