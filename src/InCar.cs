using UnityEngine;

/// <summary>
/// Enabled on a person seated in a vehicle (parented to its seat). Death in the seat comes here:
/// the person leaves the seat, dies as any person does and its ragdoll gets the force.
/// </summary>
public class InCar : MonoBehaviour
{
	public bool AllowExplosionDeaths;	//explosions may kill this person in its seat

	/// <summary>The Entity this person is seated in, if any.</summary>
	public Entity InEntity
	{
		get { return transform.parent != null ? transform.parent.GetComponentInParent<Entity>() : null; }
	}

	public void Die(Vector3 force)
	{
		if (!enabled)
			return;
		Person person = GetComponent<Person>();
		enabled = false;
		person.Die();
		if (!person.dead)
		{
			enabled = true;
			return;
		}
		transform.parent = null;
		foreach (Rigidbody body in GetComponentsInChildren<Rigidbody>())
		{
			if (!body.isKinematic)
				body.AddForce(force, ForceMode.VelocityChange);
		}
	}
}
