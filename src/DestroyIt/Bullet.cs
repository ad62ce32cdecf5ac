using UnityEngine;

namespace DestroyIt
{
    public class Bullet : MonoBehaviour
    {
        public float speed = 300.0f;
        public float timeToLive = 0.5f;
        public GameObject strikeConcretePrefab;

        private float spawnTime;
        private float rayCastLength;
        private bool hitSomething;
        private bool isInitialized;

        /// <summary>
        /// Runs again each time the pool re-enables the bullet, so the timer and hit flag reset on
        /// every reuse. The ray length uses the frame time at enable, e.g. 300 × 0.016 + 10 = 14.8
        /// units, and stays fixed for this flight.
        /// </summary>
        public void OnEnable()
        {
            // Set the current time
            this.spawnTime = Time.time;

            // Set the length of the ray cast based on velocity and time
            this.rayCastLength = (this.speed * Time.deltaTime) + 10;
            this.hitSomething = false;
        }

        public void Start()
        {
            // Start runs once per object, so this stays true across later reuses from the pool.
            isInitialized = true;
        }

        public void Update()
        {
            if (!isInitialized) return;

            // Mask -1 tests every layer, and triggers count as hits, so a trigger volume also
            // stops the bullet.
            RaycastHit hit;
            // Perform a ray cast to see if the pooled object is about to hit something
            if (Physics.Raycast(transform.position, transform.forward, out hit, this.rayCastLength, -1,
                QueryTriggerInteraction.Collide))
            {
                // Spawn a strike plaster at the hit coordinates, with a similar rotation to the surface of the other collider
                ObjectPool.Instance.Spawn(this.strikeConcretePrefab, hit.point, Quaternion.LookRotation(hit.normal), 0);

                var hitObject = hit.collider.gameObject.GetComponentInParent<Destructible>();
                var hitVehicle = hit.collider.gameObject.GetComponentInParent<VehicleDamage>();

                if (hitObject != null)
                {
                    // Create an impact damage structure to send to the destructible object
                    ImpactInfo impactInfo = new ImpactInfo
                    {
                        Damage = 15,
                        AdditionalForce = 25f,
                        AdditionalForcePosition = hit.point,
                        AdditionalForceRadius = 0.5f
                    };

                    // Apply the damage locally.
                    hitObject.ApplyImpactDamage(impactInfo);
                }

                if (hitVehicle != null)
                {
                    Vector3 bulletImpactForce = transform.forward * ((this.speed * Time.deltaTime) + 10);
                    hitVehicle.ApplyDamage(bulletImpactForce - hitVehicle.GetComponent<Rigidbody>().velocity, gameObject,
                        null, hit.normal);
                }

                // Apply some additional force to the hit rigidbody to make bullets affect it a little bit
                Vector3 force = transform.forward * 2.5f;
                // Colliders without a rigidbody get no push, but still get the effect and return
                // the bullet to the pool.
                var attachedRigidbody = hit.collider.attachedRigidbody;
                if (attachedRigidbody != null)
                {
                    attachedRigidbody.AddForceAtPosition(force, hit.point, ForceMode.Impulse);
                }

                // The bullet still moves this frame and is pooled at the end of Update.
                this.hitSomething = true;
            }

            // Move the pooled object
            transform.position += transform.forward * this.speed * Time.deltaTime;

            // Pool the object after an amount of time has passed or after it has hit something.
            if (Time.time > this.spawnTime + this.timeToLive || this.hitSomething) ObjectPool.Instance.PoolObject(this.gameObject);
        }
    }
}
