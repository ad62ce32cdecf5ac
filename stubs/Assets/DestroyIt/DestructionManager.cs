// Replacement for the DestroyIt asset package (DestructionManager, DestructionExtensions): a small working stand-in written from the game's calls.
using UnityEngine;

namespace DestroyIt
{
	/// <summary>
	/// Destroys destructibles: spawns the destroyed prefab in their place (unless obliterated),
	/// pushes its pieces by the damage that did it, tells the DestructionGroup the part is gone
	/// and removes the object.
	/// </summary>
	public class DestructionManager : MonoBehaviour
	{
		static DestructionManager instance;

		public static DestructionManager Instance
		{
			get
			{
				if (instance == null)
					instance = new GameObject("DestructionManager").AddComponent<DestructionManager>();
				return instance;
			}
		}

		void Awake()
		{
			instance = this;
		}

		public void ProcessDestruction(Destructible destObj, GameObject destroyedPrefab, object damageInfo, bool isObliterated)
		{
			if (destObj.IsDestroyed)
				return;
			destObj.IsDestroyed = true;
			if (destroyedPrefab != null && !isObliterated)
			{
				Transform t = destObj.transform;
				GameObject debris = Instantiate(destroyedPrefab, t.position, t.rotation);
				debris.transform.localScale = t.lossyScale;
				foreach (Rigidbody piece in debris.GetComponentsInChildren<Rigidbody>())
				{
					if (damageInfo is ExplosionInfo blast)
						piece.AddExplosionForce(blast.BlastForce, blast.Position, blast.Radius, blast.UpwardModifier);
					else if (damageInfo is ImpactInfo impact)
					{
						piece.AddForce(impact.ImpactObjectVelocityFrom, ForceMode.VelocityChange);
						piece.AddExplosionForce(impact.AdditionalForce, impact.AdditionalForcePosition, impact.AdditionalForceRadius);
					}
				}
			}
			DestructionGroup group = destObj.GetComponentInParent<DestructionGroup>();
			if (group != null)
				group.BrokenPart(destObj);
			Destroy(destObj.gameObject);
		}
	}

	/// <summary>Turns collisions into impact damage on destructibles.</summary>
	public static class DestructionExtensions
	{
		const float DamagePerMomentum = 0.01f;	// e.g. 1500 mass at 10 units/s does 150 damage
		const float StaticMass = 100f;			// a hit from something without a Rigidbody, as ShatterOnCollision counts it

		/// <summary>
		/// Damage from the hit speed times the hitting body's mass; impacts slower than the
		/// destructible's ignoreCollisionsUnder do nothing.
		/// </summary>
		public static void ProcessDestructibleCollision(this Destructible destructible, Collision collision, Rigidbody impactor)
		{
			float speed = collision.relativeVelocity.magnitude;
			if (speed < destructible.ignoreCollisionsUnder)
				return;
			destructible.ApplyImpactDamage(new ImpactInfo
			{
				Damage = speed * (impactor != null ? impactor.mass : StaticMass) * DamagePerMomentum,
				ImpactObjectVelocityFrom = impactor != null ? impactor.velocity : Vector3.zero,
			});
		}
	}
}
