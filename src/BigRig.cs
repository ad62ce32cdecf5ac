/*
 * While "Disconnect Trailer" is held, detaches the towed vehicle by clearing its inherited input
 * and destroying its Joint.
 */
using UnityEngine;

public class BigRig : MonoBehaviour
{
    VehicleParent Vehicle;

	void Start ()
    {
        Vehicle = gameObject.GetComponent<VehicleParent>();

    }
	
	void Update ()
    {
	    if (Input.GetButton("Disconnect Trailer"))
        {
            // A null currentTow means nothing is attached, so the button does nothing.
            if (Vehicle.currentTow != null)
            {
                Vehicle.currentTow.GetComponent<VehicleParent>().inputInherit = null;

                Destroy(Vehicle.currentTow.GetComponent<Joint>());
            }
        }
	}
}
