/*
 * Links a pedestrian crossing's light to the vehicle waypoints on its two lanes. Setting
 * TrafficLightColour stores the pedestrian state and gives each lane the opposite one, so a red
 * crossing lets cars go and a green one stops them. Start finds both waypoints and then applies
 * red. OnDrawGizmos draws one cube per lane, coloured by that lane's state.
 */
using UnityEngine;

public class Walkway : MonoBehaviour {

	public PedestrianNode PedestrianNode1;
	public PedestrianNode PedestrianNode2;

    public GameObject LeftLane;
    public GameObject RightLane;

    private CustomVehicleWaypoint leftWaypoint;
    private CustomVehicleWaypoint rightWaypoint;

    public bool ShowDebugLines;

    /// <summary>
    /// Holds the pedestrian state; the lanes always hold the opposite one.
    /// </summary>
    private TrafficLight trafficLightColour = TrafficLight.Red;

    public TrafficLight TrafficLightColour
    {
        get
        {
            return trafficLightColour;
        }
        set
        {
            trafficLightColour = value;

            // Only Red and Green are mirrored. Any other value is stored but leaves both lanes
            // unchanged.
            if (trafficLightColour == TrafficLight.Red)
            {
                if (leftWaypoint != null) leftWaypoint.TrafficColour = TrafficLight.Green;
                if (rightWaypoint != null) rightWaypoint.TrafficColour = TrafficLight.Green;
            } else if (trafficLightColour == TrafficLight.Green)
            {
                if (leftWaypoint != null) leftWaypoint.TrafficColour = TrafficLight.Red;
                if (rightWaypoint != null) rightWaypoint.TrafficColour = TrafficLight.Red;
            }
        }
    }

    void Start ()
    {
        leftWaypoint = LeftLane.GetComponent<CustomVehicleWaypoint>();
        rightWaypoint = RightLane.GetComponent<CustomVehicleWaypoint>();
        // Goes through the property so the lanes start green. It must come after the lookups, or
        // leftWaypoint and rightWaypoint are still null and nothing is set.
        TrafficLightColour = TrafficLight.Red;
    }
	
	void Update()
    {
	}

    void OnDrawGizmos()
    {
        if (ShowDebugLines)
        {
            // Gray marks a lane whose waypoint is unset, which is the case outside play mode
            // because the waypoints are only looked up in Start. The colour is not reset before
            // the right cube, so that cube keeps the left cube's colour unless its own waypoint is
            // Green or Red.
            Gizmos.color = Color.gray;
            if (leftWaypoint != null && leftWaypoint.TrafficColour == TrafficLight.Green)
            {
                Gizmos.color = Color.green;
            } else if (leftWaypoint != null && leftWaypoint.TrafficColour == TrafficLight.Red){
                Gizmos.color = Color.red;
            }
            Gizmos.DrawCube(LeftLane.transform.position, new Vector3(0.4f, 0.4f, 0.4f));

            if (rightWaypoint != null && rightWaypoint.TrafficColour == TrafficLight.Green)
            {
                Gizmos.color = Color.green;
            }
            else if (rightWaypoint != null && rightWaypoint.TrafficColour == TrafficLight.Red)
            {
                Gizmos.color = Color.red;
            }
            Gizmos.DrawCube(RightLane.transform.position, new Vector3(0.4f, 0.4f, 0.4f));
        }
    }
}
