using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A point of a traffic lane. Cars drive on to one of nextPoints; a lane waypoint just past a
/// crossing gets its TrafficColour from that Walkway (ParentWalkway), and cars hold before it
/// while it is red.
/// </summary>
public class CustomVehicleWaypoint : MonoBehaviour
{
	public List<CustomVehicleWaypoint> nextPoints = new List<CustomVehicleWaypoint>();
	public bool NoSpawning;		//no vehicle is placed here at level start
	public bool Uphill;			//cars drop their caution to get up to it
	public bool ReverseToGetTo;	//cars back up to reach it
	public Walkway ParentWalkway;
	public TrafficLight TrafficColour = TrafficLight.Green;
	internal bool SpawnUsed;	//a vehicle was placed here at level start
}
