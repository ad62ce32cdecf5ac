/*
 * Each ragdoll bone plays a hit sound on hard impacts and caps its own speed at 10.
 */
using UnityEngine;

public class RagdollBone : MonoBehaviour {

	Person Person;

	Rigidbody bod;

	public void Awake(){
	
		bod = GetComponent<Rigidbody> ();

		Person = GetComponentInParent<Person> ();

	}

	public void OnCollisionEnter(Collision Col){

		// The parent Person's shared timer limits hit sounds to one per second across its bones.
		if (Col.relativeVelocity.magnitude > 2f && Person.NextBoneHitSound < Time.timeSinceLevelLoad) {

			CrashSoundManager.Instance.HitBody(this);

			Person.NextBoneHitSound = Time.timeSinceLevelLoad + 1f;

		}
		
	}

	public void FixedUpdate(){

		if (bod.velocity.magnitude > 10f) {
			bod.velocity = bod.velocity.normalized * 10f;
		}

	}
	
}
