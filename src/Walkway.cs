using UnityEngine;

/// <summary>
/// Crosswalk that drives the lights of the two lanes beside it; the lanes always get the opposite
/// colour to the walkway.
/// </summary>
public class Walkway : MonoBehaviour {

	public PedestrianNode PedestrianNode1;
	public PedestrianNode PedestrianNode2;

    public GameObject LeftLane;
    public GameObject RightLane;

    private CustomVehicleWaypoint l1;
    private CustomVehicleWaypoint r1;

    public bool ShowDebugLines;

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

            // Red for pedestrians means green for traffic, and the reverse. Any other colour is
            // stored but leaves the lane lights unchanged.
            if (trafficLightColour == TrafficLight.Red)
            {
                if (l1 != null) l1.TrafficColour = TrafficLight.Green;
                if (r1 != null) r1.TrafficColour = TrafficLight.Green;
            } else if (trafficLightColour == TrafficLight.Green)
            {
                if (l1 != null) l1.TrafficColour = TrafficLight.Red;
                if (r1 != null) r1.TrafficColour = TrafficLight.Red;
            }
        }
    }

    void Start ()
    {
        l1 = LeftLane.GetComponent<CustomVehicleWaypoint>();
        r1 = RightLane.GetComponent<CustomVehicleWaypoint>();
        // Goes through the property so the lanes start green. It must come after the lookups, or
        // l1 and r1 are still null and nothing is set.
        TrafficLightColour = TrafficLight.Red;
    }
	
	void Update()
    {
	}

    void OnDrawGizmos()
    {
        if (ShowDebugLines)
        {
            // Gray marks a lane with no waypoint yet, as in the editor before Start has run.
            Gizmos.color = Color.gray;
            if (l1 != null && l1.TrafficColour == TrafficLight.Green)
            {
                Gizmos.color = Color.green;
            } else if (l1 != null && l1.TrafficColour == TrafficLight.Red){
                Gizmos.color = Color.red;
            }
            Gizmos.DrawCube(LeftLane.transform.position, new Vector3(0.4f, 0.4f, 0.4f));

            if (r1 != null && r1.TrafficColour == TrafficLight.Green)
            {
                Gizmos.color = Color.green;
            }
            else if (r1 != null && r1.TrafficColour == TrafficLight.Red)
            {
                Gizmos.color = Color.red;
            }
            Gizmos.DrawCube(RightLane.transform.position, new Vector3(0.4f, 0.4f, 0.4f));
        }
    }
}
