using UnityEngine;

/// <summary>
/// Root of a robot: each physics step lookPoint becomes the point its weapons aim at, the first
/// thing along the main camera's view that is not the robot itself (or 1000 units ahead).
/// </summary>
public class RobotEntity : MonoBehaviour
{
	public Vector3 lookPoint;

	void FixedUpdate()
	{
		Ray ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward);
		float nearest = 1000;
		lookPoint = ray.GetPoint(nearest);
		foreach (RaycastHit hit in Physics.RaycastAll(ray, nearest))
		{
			if (hit.distance < nearest && !hit.collider.transform.IsChildOf(transform))
			{
				nearest = hit.distance;
				lookPoint = hit.point;
			}
		}
	}
}
