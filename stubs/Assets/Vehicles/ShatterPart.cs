// Replacement for the Randomation vehicle physics package (ShatterPart): a small working stand-in written from the game's calls.
using UnityEngine;

/// <summary>
/// A breakable vehicle part such as a window: Shatter hides it, takes its colliders away and plays
/// the shard particles under it, once.
/// </summary>
public class ShatterPart : MonoBehaviour
{
	public float breakForce = 10f;	// VehicleDamage hit that shatters it

	bool shattered;

	public void Shatter()
	{
		if (shattered)
			return;
		shattered = true;
		foreach (Renderer r in GetComponents<Renderer>())
			r.enabled = false;
		foreach (Collider c in GetComponents<Collider>())
			c.enabled = false;
		ParticleSystem shards = GetComponentInChildren<ParticleSystem>();
		if (shards != null)
			shards.Play();
	}
}
