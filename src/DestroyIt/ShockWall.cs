/*
 * Pushes anything entering its trigger away from origin, then either breaks off chip-away debris
 * or applies explosive damage to a Destructible, with debris taking precedence.
 */
using UnityEngine;

namespace DestroyIt
{
    public class ShockWall : MonoBehaviour
    {
        public Vector3 origin;
        public float blastForce = 200; // The amount of force to apply to surrounding rigidbodies

        void OnTriggerEnter(Collider col)
        {
            var destructible = col.gameObject.GetComponentInParent<Destructible>();
            var rigidbody = col.attachedRigidbody;

            // Radius 0 makes Unity apply the full blast force regardless of distance from origin.
            if (rigidbody != null && !rigidbody.isKinematic)
                rigidbody.AddExplosionForce(blastForce, origin, 0, .5f);

            var chipAwayDebris = col.gameObject.GetComponent<ChipAwayDebris>();
            if (chipAwayDebris != null)
            {
                // Random.Range on ints excludes 100, so 49 of the 99 possible rolls break the
                // debris off.
                if (Random.Range(1, 100) > 50) chipAwayDebris.BreakOff(blastForce, origin, 0, .5f);
            }

            else if (destructible != null)
            {
                destructible.ApplyExplosiveDamage(new ExplosionInfo {BlastForce = blastForce, Position = origin, Radius = 0, UpwardModifier = .5f});
            }
        }
    }
}
