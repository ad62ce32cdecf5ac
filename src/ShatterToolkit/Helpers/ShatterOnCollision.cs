/*
 * Computes this object's mass from its child meshes at start, then checks each collision after a
 * cooldown to decide whether the impact shatters it. The impact is the relative speed times the
 * other body's mass, or 100 when that body has no Rigidbody, and it is compared with
 * requiredForce. Start overrides the inspector value of requiredForce: 1 for Glass and 10000
 * otherwise. A kinematic body stops being kinematic when a hit's speed times mass exceeds
 * KinematicOffVelocity. Shattering detaches the object from its parent, updates the score and
 * sends "Shatter" with the contact point.
 */
using UnityEngine;

namespace ShatterToolkit.Helpers
{
	public class ShatterOnCollision : MonoBehaviour {
		public PhysicsType PhysicsType;
	
		/// <summary>
		/// Update accumulates this, and collisions are ignored until it reaches cooldownTime.
		/// </summary>
		private float timeSinceInstantiated;
		
		internal float Mass;
		
		public float requiredForce = 1.0f;
		public float cooldownTime = 0.5f;
		public float KinematicOffVelocity = 1.0f;
			
		public void Start ()
		{
	        float density = 1000.0f;
	        Mass = 0.0f;
	        
			if(PhysicsType == PhysicsType.Glass)
			{
				density = 0.1f;
				requiredForce = 1.0f;
			}
			else requiredForce = 10000.0f;
			
            // Every child mesh contributes its volume times density, so a glass object weighs far
            // less than one using the default density of 1000.
            foreach (MeshFilter meshFilter in GetComponentsInChildren<MeshFilter>())
            {
                Mass += (density * MiscFunc.VolumeOfMesh(meshFilter.mesh, meshFilter));
            }
		}
		
		public void Update()
		{
			timeSinceInstantiated += Time.deltaTime;
		}

		public void OnCollisionEnter(Collision collision)
		{
			OnCollisionEnter(collision, 0);
		}
		
		public void OnCollisionEnter(Collision collision, int shatterScore)
		{
			if(collision.contacts.Length == 0)return;
			
			if(timeSinceInstantiated < cooldownTime) return;
						
			ContactPoint contact = collision.contacts[0];
			// Hits from another shattering object are ignored completely, including the velocity
			// save at the end.
			if (contact.otherCollider.gameObject.GetComponent<ShatterOnCollision>() != null)
				return;

			Rigidbody rb = GetComponent<Rigidbody>();

			if (rb != null && rb.isKinematic)
			{
			    if (contact.otherCollider.attachedRigidbody != null)
			    {
			        // The hit speed times the other body's mass.
			        float momentum = collision.relativeVelocity.magnitude * contact.otherCollider.attachedRigidbody.mass;
			        if (momentum > KinematicOffVelocity)
						rb.isKinematic = false;
					
			    }
			}
			float mass;
			
			if(collision.gameObject.GetComponent<Rigidbody>() != null)
				mass = collision.gameObject.GetComponent<Rigidbody>().mass;
			else 
				mass = 100;
						
			// For example, a 5 m/s hit from a body with no Rigidbody gives 500, which shatters
			// glass but not the default type.
			if(collision.relativeVelocity.magnitude * mass >= requiredForce)
			{
				if (transform.parent != null)
					transform.parent = null;

				foreach (ContactPoint hit in collision.contacts)
				{
					// Only the first contact on the colliding collider triggers shattering, and
					// the break stops the message from being sent twice.
					if (hit.otherCollider == collision.collider)
					{
						GameSettings.Instance.UpdateScore(shatterScore);
						SendMessage("Shatter", hit.point);
						break;
					}
				}
			}
			
			// This runs whether or not the object shattered.
			if (contact.otherCollider.gameObject.transform.root.GetComponent<KeepVelocity>() != null)
				contact.otherCollider.gameObject.transform.root.GetComponent<KeepVelocity>().SaveVelocity();
				
		}
	}
}
