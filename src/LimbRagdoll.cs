using UnityEngine;

/// <summary>
/// On a limb of a dead person's ragdoll: when the limb's joint breaks it leaves the body as a
/// loose piece, removed after as long as the body lasts.
/// </summary>
public class LimbRagdoll : MonoBehaviour
{
	void OnJointBreak(float breakForce)
	{
		transform.parent = null;
		Destroy(gameObject, 20);
	}
}
