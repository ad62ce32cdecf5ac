using UnityEngine;

public class Motorcycle : MonoBehaviour {

	VehicleParent vp;

	// Use this for initialization
	void Start () {
		// Fetched once at Start; vp stays null when no VehicleParent is attached.
		vp = GetComponent<VehicleParent>();
	}

	void Awake () {
		if (vp != null) {
			vp.SetEbrake(1);
		}
	}

	// Update is called once per frame
	void Update () {

	}
}
