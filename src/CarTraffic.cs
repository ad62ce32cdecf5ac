using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

/// <summary>
/// Simple traffic driver: steers its CarController toward the target waypoint at CruiseSpeed
/// (mph), and on reaching it drives on to a random one of its nextPoints, holding there while that
/// one's light is red.
/// </summary>
[RequireComponent(typeof(CarController))]
public class CarTraffic : MonoBehaviour
{
	public Transform target;
	public float CruiseSpeed = 25;
	public float ReachDistance = 3;
	public float FullSteerAngle = 30;	//angle to the target that gives full lock

	CarController car;
	CustomVehicleWaypoint next;		//chosen on reaching the target, taken once its light is not red

	void Awake()
	{
		car = GetComponent<CarController>();
	}

	void FixedUpdate()
	{
		if (target == null)
		{
			car.Move(0, 0, -1, 1);
			return;
		}
		Vector3 delta = target.position - transform.position;
		delta.y = 0;
		CustomVehicleWaypoint waypoint = target.GetComponent<CustomVehicleWaypoint>();
		if (delta.magnitude < ReachDistance && waypoint != null && waypoint.nextPoints.Count > 0)
		{
			if (next == null)
				next = waypoint.nextPoints[Random.Range(0, waypoint.nextPoints.Count)];
			if (next.TrafficColour == TrafficLight.Red)
			{
				car.Move(0, 0, -1, 1);
				return;
			}
			target = next.transform;
			next = null;
			delta = target.position - transform.position;
			delta.y = 0;
		}
		Vector3 local = transform.InverseTransformDirection(delta);
		float steer = Mathf.Clamp(Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg / FullSteerAngle, -1, 1);
		if (car.CurrentSpeed < CruiseSpeed)
			car.Move(steer, 1, 0, 0);
		else
			car.Move(steer, 0, -1, 0);
	}
}
