/*
 * Kills what enters its trigger: any Person under the collider's root dies, and a root Entity dies
 * and sinks unless its IgnoreDieZone is set.
 */
using UnityEngine;

public class DieZone : MonoBehaviour {

    public void OnTriggerEnter(Collider other)
    {
        // Lookups start from transform.root, so a hit on a child collider counts for its whole
        // object.
        if (other.transform.root.GetComponentInChildren<Person>())//is a person
        {
            other.transform.root.GetComponentInChildren<Person>().Die();
        }
        if (other.transform.root.GetComponent<Entity>())//is a entity
        {
            if (!other.transform.root.GetComponent<Entity>().IgnoreDieZone)
            {
                other.transform.root.GetComponent<Entity>().Die();
                other.transform.root.GetComponent<Entity>().Sink();

            }

        }
    }
	void Start () {
	
	}
	
	void Update () {
	
	}
}
