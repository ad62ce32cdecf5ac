// Replacement for the DestroyIt asset package (Destructible, with the game's additions): a small working stand-in written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

namespace DestroyIt
{
	/// <summary>
	/// An object with hit points. Damage from any source (plain, impact, explosion, fire) lowers
	/// them; at zero it is handed to the DestructionManager, which spawns destroyedPrefab in its
	/// place and removes it. Disabled destructibles take no damage.
	/// </summary>
	public class Destructible : MonoBehaviour
	{
		const float Density = 1000f;		// mass per cubic unit of bounds, as ShatterOnCollision weighs non-glass
		const float ObliterateMultiplier = 3f;	// overkill of this many times the total hit points leaves no debris

		public float TotalHitPoints = 50f;
		public GameObject destroyedPrefab;
		public bool canBeDestroyed = true;
		public bool canBeObliterated = true;
		public float ignoreCollisionsUnder = 2f;	// slower impacts do no damage

		// The game's additions: touching group members (filled by DestructionGroup), mass, fire.
		[System.NonSerialized]
		public List<Destructible> ConnectedTo = new List<Destructible>();
		public bool connectedToGround;
		public float MassCaculated;
		public bool OnFire;
		public float FireDamage;	// share of TotalHitPoints burnt per second while OnFire

		public float CurrentHitPoints { get; private set; }
		public bool IsDestroyed { get; internal set; }

		void Awake()
		{
			CurrentHitPoints = TotalHitPoints;
		}

		void Update()
		{
			if (OnFire)
				ApplyDamage(FireDamage * TotalHitPoints * Time.deltaTime);
		}

		public void ApplyDamage(float amount)
		{
			TakeDamage(amount, null);
		}

		public void ApplyImpactDamage(ImpactInfo info)
		{
			TakeDamage(info.Damage, info);
		}

		public void ApplyExplosiveDamage(ExplosionInfo info)
		{
			TakeDamage(info.BlastForce, info);
		}

		public void OnCollisionEnter(Collision collision)
		{
			this.ProcessDestructibleCollision(collision, collision.rigidbody);
		}

		/// <summary>
		/// Mass from the volume of its renderers' bounds, or of its colliders' when it has no
		/// renderer.
		/// </summary>
		public void CalculateMass()
		{
			float volume = 0;
			foreach (Renderer r in GetComponentsInChildren<Renderer>())
				volume += Volume(r.bounds);
			if (volume == 0)
			{
				foreach (Collider c in GetComponentsInChildren<Collider>())
					volume += Volume(c.bounds);
			}
			MassCaculated = volume * Density;
		}

		static float Volume(Bounds b)
		{
			return b.size.x * b.size.y * b.size.z;
		}

		void TakeDamage(float amount, object damageInfo)
		{
			if (!enabled || IsDestroyed)
				return;
			CurrentHitPoints -= amount;
			if (CurrentHitPoints > 0 || !canBeDestroyed)
				return;
			bool obliterated = canBeObliterated && CurrentHitPoints <= -ObliterateMultiplier * TotalHitPoints;
			DestructionManager.Instance.ProcessDestruction(this, destroyedPrefab, damageInfo, obliterated);
		}
	}
}
