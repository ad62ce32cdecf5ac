/*
 * Spawns a pooled impact effect at the first contact of a collision at or above velocityThreshold,
 * picking the prefab from InputManager by what was hit. It then passes the hit on to destructible
 * parts and chip-away debris. Terrain hits spawn dirt and stop there.
 */
using UnityEngine;

namespace DestroyIt
{
    public class HitEffect : MonoBehaviour
    {
        public float velocityThreshold = 10;

        public void OnCollisionEnter(Collision collision)
        {
            if (collision.relativeVelocity.magnitude < velocityThreshold) return;
            if (collision.contacts.Length == 0) return;

            // Terrain hit
            if (collision.contacts[0].otherCollider.GetComponent<Terrain>() != null)
            {
                ObjectPool.Instance.Spawn(InputManager.Instance.strikeDirtPrefab, collision.contacts[0].point, Quaternion.LookRotation(Vector3.up));
                return;
            }

            // Tagged hits (must have a TagIt component)
            var tagIt = collision.contacts[0].otherCollider.GetComponent<TagIt>();
            GameObject effectPrefab = null;
            if (tagIt != null && tagIt.tags.Count > 0)
            {
                // Wood wins over Glass, then Metal; any other tag, or a missing TagIt, falls back
                // to concrete.
                if (tagIt.tags.Contains(Tag.Wood)) effectPrefab = InputManager.Instance.strikeWoodPrefab;
                else if (tagIt.tags.Contains(Tag.Glass)) effectPrefab = InputManager.Instance.strikeGlassPrefab;
                else if (tagIt.tags.Contains(Tag.Metal)) effectPrefab = InputManager.Instance.strikeMetalPrefab;
                else effectPrefab = InputManager.Instance.strikeConcretePrefab;
            }
            else
            {
                effectPrefab = InputManager.Instance.strikeConcretePrefab;
            }

            // Skipped if the chosen InputManager prefab field is null; the effect faces along the
            // contact normal.
            if (effectPrefab != null)
                ObjectPool.Instance.Spawn(effectPrefab, collision.contacts[0].point, Quaternion.LookRotation(collision.contacts[0].normal));

            // Destroy destructible parts when hit
            var destructible = collision.contacts[0].otherCollider.gameObject.GetComponentInParent<Destructible>();
            // Only colliders without an attached rigidbody go to the destructible collision
            // handling, along with this object's rigidbody.
            if (destructible != null && collision.contacts[0].otherCollider.attachedRigidbody == null) DestructionExtensions.ProcessDestructibleCollision(destructible, collision, GetComponent<Rigidbody>());

            // Destroy destructible-attached ChipAway debris parts when hit
            var chipAwayDebris = collision.contacts[0].otherCollider.gameObject.GetComponent<ChipAwayDebris>();
            // The relative velocity is negated before being passed to BreakOff.
            if (chipAwayDebris != null) chipAwayDebris.BreakOff(collision.relativeVelocity*-1, collision.contacts[0].point);
        }
    }
}
