// Replacement for the DestroyIt asset package (ChipAwayDebris): a small working stand-in written from the game's calls.
using UnityEngine;

namespace DestroyIt
{
	/// <summary>
	/// A chunk fixed to a structure that breaks off when hit: it leaves its parent as a loose body
	/// with a Rigidbody and takes the push of what broke it. It breaks off once.
	/// </summary>
	public class ChipAwayDebris : MonoBehaviour
	{
		/// <summary>Breaks off in a blast, pushed as Rigidbody.AddExplosionForce does.</summary>
		public void BreakOff(float blastForce, Vector3 blastPosition, float blastRadius, float upwardModifier)
		{
			Loosen().AddExplosionForce(blastForce, blastPosition, blastRadius, upwardModifier);
		}

		/// <summary>Breaks off from a hit, pushed by the impulse at the hit point.</summary>
		public void BreakOff(Vector3 force, Vector3 hitPoint)
		{
			Loosen().AddForceAtPosition(force, hitPoint, ForceMode.Impulse);
		}

		Rigidbody Loosen()
		{
			transform.parent = null;
			Rigidbody body = GetComponent<Rigidbody>();
			if (body == null)
				body = gameObject.AddComponent<Rigidbody>();
			body.isKinematic = false;
			Destroy(this);
			return body;
		}
	}
}
