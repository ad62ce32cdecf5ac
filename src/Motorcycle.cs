using UnityEngine;

public class Motorcycle : MonoBehaviour {

	VehicleParent vp;

	// Use this for initialization
	void Start () {
	}

	void Awake () {
		// Fetched here, before it is read; vp stays null when no VehicleParent is attached.
		vp = GetComponent<VehicleParent>();
		if (vp != null) {
			vp.SetEbrake(1);
		}
	}

	// Update is called once per frame
	void Update () {

	}
}
