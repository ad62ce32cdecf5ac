using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On a vehicle: people it runs into fast enough to kill stay stuck on it as dead bodies
/// (Attached), and go with it when it is destroyed.
/// </summary>
public class ParentPeopleOnHit : MonoBehaviour
{
	public List<GameObject> Attached = new List<GameObject>();

	Rigidbody body;

	void Awake()
	{
		body = GetComponent<Rigidbody>();
	}

	void OnTriggerEnter(Collider other)
	{
		Person person = other.GetComponentInParent<Person>();
		if (person == null || person.transform.root == transform.root || Attached.Contains(person.gameObject))
			return;
		if (body.velocity.magnitude <= person.deathFromCollVelocity)
			return;
		person.Die();
		if (!person.dead)
			return;
		person.transform.parent = transform;
		foreach (Rigidbody limb in person.GetComponentsInChildren<Rigidbody>())
		{
			limb.isKinematic = true;
			limb.detectCollisions = false;
		}
		Attached.Add(person.gameObject);
	}
}
