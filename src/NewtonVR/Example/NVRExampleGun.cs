/*
 * A grabbable gun that fires when the use button is released, after the base handling runs.
 */
using UnityEngine;

namespace NewtonVR.Example
{
    public class NVRExampleGun : NVRInteractableItem
    {
        public GameObject BulletPrefab;
        public Transform FirePoint;
        public Vector3 BulletForce = new Vector3(0, 0, 1000);

        public override void UseButtonUp()
        {
            base.UseButtonUp();

            GameObject bullet = Instantiate(this.BulletPrefab);
            bullet.transform.position = this.FirePoint.position;
            // Facing the bullet along the gun first makes the relative force push it along that
            // direction.
            bullet.transform.forward = this.transform.forward;
            bullet.GetComponent<Rigidbody>().AddRelativeForce(this.BulletForce);
        }
    }
}
