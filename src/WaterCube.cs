/*
 * On its first collision that has a contact, plays Splash facing the contact normal and detaches
 * it so it outlives the cube.
 */
using UnityEngine;

public class WaterCube : MonoBehaviour
{
	public ParticleSystem Splash;
	bool hit;

	void OnCollisionEnter(Collision collision)
	{
		// The hit flag ignores further collisions during the 0.1-second destroy delay.
		if (hit || collision.contacts.Length == 0)
		{
			return;
		}

		hit = true;
        if (Splash != null)
        {
            Splash.transform.rotation = Quaternion.LookRotation(collision.contacts[0].normal);
            Splash.Play();
            Splash.transform.parent = null;
            Destroy(Splash.gameObject, 1f);
        }
        
    
		Destroy(gameObject, 0.1f);
    }
}
