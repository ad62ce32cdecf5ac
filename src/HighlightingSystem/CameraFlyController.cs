/*
 * Flies the camera with keyboard movement and right-mouse-drag look. It is timed on real time, so
 * time scale has no effect.
 */
namespace HighlightingSystem
{
	using UnityEngine;

	public class CameraFlyController : MonoBehaviour
	{
		private Transform tr;
		private Vector3 mpStart;
		private Vector3 originalRotation;

		private float t;

		private float speed = 4.0f;

		void Awake()
		{
			tr = GetComponent<Transform>();
			t = Time.realtimeSinceStartup;
		}

		void Update()
		{
			float forward = 0.0f;
			if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
				forward++;
			if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
				forward--;
			float right = 0.0f;
			if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
				right++;
			if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
				right--;
			float up = 0.0f;
			if (Input.GetKey(KeyCode.E) || Input.GetKey(KeyCode.Space))
				up++;
			if (Input.GetKey(KeyCode.Q) || Input.GetKey(KeyCode.C))
				up--;

			float dt = Time.realtimeSinceStartup - t;
			t = Time.realtimeSinceStartup;

			// forward moves along local z and right along local x. The speed is 4 units/s, or 8 while
			// Shift is held.
			tr.position += tr.TransformDirection(new Vector3(right, up, forward) * speed * (Input.GetKey(KeyCode.LeftShift) ? 2.0f : 1.0f) * dt);

			Vector3 mp = Input.mousePosition;
			// Pressing the right button stores the starting rotation and mouse point. While it is
			// held, the rotation is that start plus 360 degrees per full screen dragged. Dragging
			// half the screen width right adds 180 degrees of yaw, and dragging down pitches the
			// view down.
			if (Input.GetMouseButtonDown(1))
			{
				originalRotation = tr.localEulerAngles;
				mpStart = mp;
			}
			if (Input.GetMouseButton(1))
			{
				Vector3 drag = new Vector3((mp.x - mpStart.x) / (float) Screen.width, (mpStart.y - mp.y) / (float) Screen.height, 0.0f);
				tr.localEulerAngles = originalRotation + new Vector3(drag.y * 360.0f, drag.x * 360.0f, 0.0f);
			}
		}
	}
}
