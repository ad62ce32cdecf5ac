// Replacement for the Randomation vehicle physics package (DetachablePart, as the game changed it): a small working stand-in written from the game's calls.
using UnityEngine;

/// <summary>
/// A vehicle part that can come off: Detach makes it a loose body with its own Rigidbody, moving
/// on with the vehicle's velocity, optionally hinged to the vehicle or popped away from it.
/// </summary>
public class DetachablePart : MonoBehaviour
{
	public bool CreateCollider;		// give the part a box collider in Start when it has none
	public float breakForce = 25f;	// VehicleDamage hit that knocks it off
	public float popSpeed = 5f;		// speed it flies away at when popped off

	bool detached;

	public void Start()
	{
		if (CreateCollider && GetComponent<Collider>() == null)
			gameObject.AddComponent<BoxCollider>();
	}

	/// <summary>
	/// Leaves the vehicle once. makeJoint keeps it hanging on a HingeJoint to the vehicle; popOff
	/// throws it outward and up from the vehicle's centre.
	/// </summary>
	public void Detach(bool makeJoint, bool popOff)
	{
		if (detached)
			return;
		detached = true;
		Rigidbody vehicleBody = GetComponentInParent<Rigidbody>();
		Vector3 centre = transform.root.position;
		transform.parent = null;
		Rigidbody body = gameObject.AddComponent<Rigidbody>();
		if (vehicleBody != null)
		{
			body.velocity = vehicleBody.velocity;
			if (makeJoint)
				gameObject.AddComponent<HingeJoint>().connectedBody = vehicleBody;
		}
		if (popOff)
			body.AddForce(((transform.position - centre).normalized + Vector3.up) * popSpeed, ForceMode.VelocityChange);
	}
}
