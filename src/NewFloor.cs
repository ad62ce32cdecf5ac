/*
 * Passes a collision to the child Destructible whose collider is the first contact's own collider,
 * so compound floors damage only the struck part.
 */
using UnityEngine;

public class NewFloor : MonoBehaviour {

	public bool FirstFloor;

	void Start () {
	
	}

	void Update () {
	
	}

	public void OnCollisionEnter(Collision collision) {
		DestroyIt.Destructible[] destructibles = base.gameObject.GetComponentsInChildren<DestroyIt.Destructible>();
		foreach (DestroyIt.Destructible des in destructibles) {
			if (des.GetComponent<Collider>() == collision.contacts[0].thisCollider) {
				des.OnCollisionEnter(collision);
			}
		}
	}
}
