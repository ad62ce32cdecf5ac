// Replacement for the DestroyIt asset package (ImpactInfo, ExplosionInfo): a small working stand-in written from the game's calls.
using UnityEngine;

namespace DestroyIt
{
	/// <summary>
	/// A hit: its damage, the velocity the hitting thing brought (debris of a destroyed object
	/// takes it on) and an optional extra push on the debris around a point.
	/// </summary>
	public struct ImpactInfo
	{
		public float Damage;
		public float AdditionalForce;
		public Vector3 AdditionalForcePosition;
		public float AdditionalForceRadius;
		public Vector3 ImpactObjectVelocityFrom;
	}

	/// <summary>
	/// A blast: centre, force (also the damage it does) and radius, as Rigidbody.AddExplosionForce
	/// takes them.
	/// </summary>
	public struct ExplosionInfo
	{
		public Vector3 Position;
		public float BlastForce;
		public float Radius;
		public float UpwardModifier;

		/// <summary>A copy with the force scaled, e.g. by 1 - distance / radius.</summary>
		public ExplosionInfo AdjustEffect(float scale)
		{
			ExplosionInfo adjusted = this;
			adjusted.BlastForce *= scale;
			return adjusted;
		}
	}
}
