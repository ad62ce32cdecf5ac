using System.Collections.Generic;
using UnityEngine;

namespace DestroyIt
{
    /// <summary>
    /// Runs once from Start, then hits everything inside blastRadius: people and one animal die,
    /// parts detach, bodies get force, entities lose health and are pushed, and things inside
    /// FireRadius catch fire.
    /// </summary>
    public class Explosion : MonoBehaviour
    {
        /// <summary>
        /// Keeps an entity with several colliders from being damaged and pushed once per collider.
        /// It is only created in Start.
        /// </summary>
        public List<Entity> ExplodedOn;
        public bool NewExplosion;

        // The radius of the fire, if this damage came from a fire
        public float FireRadius;

        public float blastRadius = 10f; // The radius of effect of the explosion
        public float blastForce = 250f; // The amount of force to apply to rigidbodies in and around the radius of the explosion

        [Range(0, 3f)]
        // This helps avoid the jeep flipping on spawn. It should be set to '0' for random explosions in the map.
        public float explosionUpwardPush = 1f;

        public void Start()
        {
            ExplodedOn = new List<Entity>();
            Explode();
        }

        public void Explode()
        {
            // Once set, this is never searched again, so at most one animal dies per explosion.
            Animal hitAnimal = null;

            // People and Animals
            var surroundingColliders = Physics.OverlapSphere(transform.position, blastRadius);
            foreach (var col in surroundingColliders)
            {
                // People
                var person = col.gameObject.GetComponentInParent<Person>();
                // && binds tighter than ||. The person dies when InCar is disabled, or when they
                // are in an entity that has AllowExplosionDeaths set. InCar must be on the
                // Person's object.
                if (person != null)
                {
                    // Allow explosion to kill if not in a vehicle or AllowExplosionDeaths = true
                    if (!person.GetComponent<InCar>().enabled || person.GetComponent<InCar>().InEntity != null && person.GetComponent<InCar>().AllowExplosionDeaths)
                        person.Die();
                }
                // Animals
                if (hitAnimal == null)
                {
                    hitAnimal = col.gameObject.GetComponentInParent<Animal>();
                    if (hitAnimal != null) hitAnimal.Die();
                }

                // Detachable parts
                var detachablePart = col.gameObject.GetComponent<DetachablePart>();
                if (detachablePart != null) detachablePart.Detach(false, false);
            }

            // Destructibles - use the new explosion code
            if (NewExplosion)
            {
                // Destroy the destructibles within the blast radius outright.
                surroundingColliders = Physics.OverlapSphere(transform.position, blastRadius);
                foreach (var col in surroundingColliders)
                {
                    // With NewExplosion set, destructibles are destroyed outright here. The
                    // distance-scaled damage further down is skipped for them.
                    var hitObj = col.gameObject.GetComponentInParent<Destructible>();
                    if (hitObj != null && hitObj.enabled)
                    {
                        if (hitObj.canBeDestroyed)
                            DestructionManager.Instance.ProcessDestruction(hitObj, hitObj.destroyedPrefab, new ExplosionInfo(), false); // Destroy the object
                    }
                }
            }

            // OVERLAP SPHERE - happens after so that surrounding destructibles are destroyed
            // Apply force/damage to fragments 
            var effect = new ExplosionInfo { Position = transform.position, BlastForce = blastForce, Radius = blastRadius, UpwardModifier = explosionUpwardPush };
            // The mask -1 covers every layer and triggers are included, unlike the two earlier
            // queries.
            surroundingColliders = Physics.OverlapSphere(transform.position, blastRadius, -1, QueryTriggerInteraction.Collide);
            foreach (var col in surroundingColliders)
            {
                // Make sure we're not hitting a TerrainCollider (this is a global check because we have so many different types of colliders we could come up against).
                if (col is TerrainCollider) continue;

                // Make sure we're not hitting ourselves (this only ignores this particular _Explosion script's GameObject, not any other _Explosion scripts).
                if (col == GetComponent<Collider>()) continue;

                // Explosion force on rigidbodies
                var rigidbody = col.attachedRigidbody;
                // Kinematic bodies ignore forces, so they are left out.
                if (rigidbody != null && !rigidbody.isKinematic)
                    rigidbody.AddExplosionForce(blastForce, transform.position, blastRadius, explosionUpwardPush);

                // Assorted debris
                var chipAwayDebris = col.gameObject.GetComponent<ChipAwayDebris>();
                if (chipAwayDebris != null)
                {
                    // Random.Range(1, 100) returns 1..99, so 51..99 passes: 49 of 99 rolls, just
                    // under half. Debris that fails the roll gets no damage path at all.
                    if (Random.Range(1, 100) > 50)
                        chipAwayDebris.BreakOff(blastForce, transform.position, blastRadius, explosionUpwardPush);
                }

                // Apply new explosive damage or set explosive damage (explosive damage = damage + explosion physics callback)
                else
                {
                    // Only the old path applies distance-scaled damage. Distance is measured to
                    // the collider's transform, so it can exceed blastRadius. With dist 4 and
                    // radius 10, appliedForce is 0.6.
                    if (!NewExplosion)
                    {
                        // Destructibles
                        var hitObj = col.gameObject.GetComponentInParent<Destructible>();
                        // The appliedForce > 0 check skips colliders whose transform lies outside
                        // the radius even though their bounds overlap it.
                        if (hitObj != null && hitObj.enabled)
                        {
                            // Distance from explosion
                            var dist = (transform.position - col.transform.position).magnitude;
                            // 0-1 damage percent based on distance from explosion source
                            var appliedForce = 1.0f - (dist / blastRadius);

                            // Set canBeObliterated to false temporarily so it isn't obliterated by this damage.
                            var couldBeObliterated = hitObj.canBeObliterated;
                            hitObj.canBeObliterated = false;

                            // Do the damage and explosive effect
                            if (appliedForce > 0)
                                hitObj.ApplyExplosiveDamage(effect.AdjustEffect(appliedForce));

                            // Put canBeObliterated back so the next damage can destroy it if it could before
                            hitObj.canBeObliterated = couldBeObliterated;
                        }
                    }

                    // Damage Entities and apply explosive force  NOTE: If an explosion occurs without damage, adjust this to not only process on Destructibles.
                    var entity = col.gameObject.GetComponentInParent<Entity>();
                    // Tank controllers are excluded from this health loss and velocity push.
                    if (entity != null && !ExplodedOn.Contains(entity) && entity.GetComponent<RTCTankController>() == null)
                    {
                        // Distance from explosion
                        var dist = (transform.position - col.transform.position).magnitude;
                        // 0-1 damage percent based on distance from explosion source; a transform
                        // beyond the radius takes none
                        var appliedForce = Mathf.Max(0f, 1.0f - (dist / blastRadius));

                        // Vehicle damage
                        col.gameObject.GetComponentInParent<Entity>().health -= appliedForce*10;
                        // Added before the velocity change, so later colliders of the same entity
                        // are skipped.
                        ExplodedOn.Add(entity);

                        // DisableTime is set two seconds past the current level time, before
                        // velocity is altered below.
                        if (entity.GetComponent<KeepVelocity>() != null)
                            entity.GetComponent<KeepVelocity>().DisableTime = Time.timeSinceLevelLoad + 2;

                        // The push always has magnitude 10, whatever the distance or mass. A
                        // collider sitting exactly at the explosion point gets a zero vector.
                        var forceDir = ((col.transform.position - transform.position)).normalized * 10;

                        // Velocity is added directly rather than as a force, so heavy and light
                        // entities gain the same speed.
                        if (entity.GetComponent<Rigidbody>() != null) entity.GetComponent<Rigidbody>().velocity = entity.GetComponent<Rigidbody>().velocity + forceDir;
                    }
                }
            }

            // Fire spreading
            if (FireRadius > 0)
            {
                // This uses FireRadius, which is separate from blastRadius, and the default
                // trigger handling.
                surroundingColliders = Physics.OverlapSphere(transform.position, FireRadius);
                foreach (var col in surroundingColliders)
                {
                    // Set person on fire
                    if (col.transform.root.GetComponent<Person>() != null)
                        col.transform.root.GetComponent<Person>().OnFire = true;

                    var hitObj = col.gameObject.GetComponentInParent<Destructible>();
                    if (hitObj != null && hitObj.enabled)
                    {
                        // Set Destructible on fire
                        hitObj.OnFire = true;
                        // Apply random fire damage so the fire doesn't scale up on each progressive burning object
                        hitObj.FireDamage = Random.Range(0.07f, 0.12f);
                    }
                }
            }
        }
    }
}
