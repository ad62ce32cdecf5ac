/*
 * Switches off collision detection on the pod's Rigidbody as soon as it wakes.
 */
using UnityEngine;

public class FerrisWheelPod : MonoBehaviour
{
	public FerrisWheel ferrisWheel;
	private Collider coll;
	private HingeJoint hJoint;

	void Awake()
	{
		Rigidbody body = GetComponent<Rigidbody>();
		body.detectCollisions = false;
	}
}
