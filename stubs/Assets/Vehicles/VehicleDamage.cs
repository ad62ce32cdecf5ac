// Replacement for the Randomation vehicle physics package (VehicleDamage, as the game changed it): a small working stand-in written from the game's calls.
using UnityEngine;

/// <summary>
/// Takes hits on a vehicle (its own collisions and ApplyDamage calls): the crash sound plays,
/// louder for harder hits, and parts on the hit side come off or shatter when the hit passes
/// their breakForce.
/// </summary>
public class VehicleDamage : MonoBehaviour
{
	public AudioSource crashSnd;
	public float crashSoundForce = 20f;	// hit that plays the crash sound at full volume

	void OnCollisionEnter(Collision collision)
	{
		if (collision.contacts.Length > 0)
			ApplyDamage(collision.relativeVelocity, collision.gameObject, collision.contacts[0].thisCollider, collision.contacts[0].point - transform.position);
	}

	/// <summary>
	/// A hit of strength damageForce.magnitude from source. A part is hit when its own collider is
	/// hitPart or it lies on the side sideNormal points to from the vehicle's centre.
	/// </summary>
	public void ApplyDamage(Vector3 damageForce, GameObject source, Collider hitPart, Vector3 sideNormal)
	{
		float strength = damageForce.magnitude;
		if (crashSnd != null)
		{
			crashSnd.volume = Mathf.Clamp01(strength / crashSoundForce);
			crashSnd.Play();
		}
		foreach (DetachablePart part in GetComponentsInChildren<DetachablePart>())
		{
			if (strength >= part.breakForce && IsHit(part.transform, hitPart, sideNormal))
				part.Detach(false, false);
		}
		foreach (ShatterPart part in GetComponentsInChildren<ShatterPart>())
		{
			if (strength >= part.breakForce && IsHit(part.transform, hitPart, sideNormal))
				part.Shatter();
		}
	}

	bool IsHit(Transform part, Collider hitPart, Vector3 sideNormal)
	{
		return (hitPart != null && hitPart.transform == part) || Vector3.Dot(part.position - transform.position, sideNormal) > 0;
	}
}
