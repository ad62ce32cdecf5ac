/*
 * Fires missiles one at a time from a rack of visible missile objects when the "AttackHeliFire"
 * button is pressed, with shots spaced by FireTime. Each shot hides the current rack slot, spawns
 * a copy of the prefab at that slot's position and rotation, and launches it forward. After the
 * last slot fires, the rack is locked until a reload time passes, and then every slot is shown
 * again.
 */
using UnityEngine;
using DestroyIt;
using System.Collections.Generic;

public class AttackHelicopter : MonoBehaviour
{
    public List<GameObject> Missiles;
    public GameObject MissilePrefab;

    public AudioSource MissileFireSound;

    /// <summary>
    /// Index into Missiles of the next slot to fire; it wraps back to 0 after the last slot.
    /// </summary>
    internal int FireIndex;

    public float FireTime = 1f;
    internal float NextFire;

    public float bulletVelocity = 20f;
    /// <summary>
    /// Zero means the rack is not reloading; any other value is the Time.time at which the slots
    /// are shown again.
    /// </summary>
    internal double ReloadTime = 0;

    void Start()
    {
    }

    void Update()
    {
        // While reloading, the return below skips the firing input entirely.
        if (ReloadTime != 0)
        {
            if (ReloadTime < Time.time)
            {
                //Turn Missiles Back On.
                foreach (GameObject Obj in Missiles)
                {
                    Obj.SetActive(true);
                }

                ReloadTime = 0;
            }

            return;
        }

        if (Input.GetButtonDown("AttackHeliFire"))
        {
            if (NextFire < Time.time)
            {
                //Disable Missile.
                Missiles[FireIndex].SetActive(false);

                //Fire Missile
                var missile = Instantiate(MissilePrefab, Missiles[FireIndex].transform.position, Missiles[FireIndex].transform.rotation);
                // VelocityChange sets the speed directly and ignores mass, so with bulletVelocity
                // 20 the missile leaves at 20 units per second along its own forward axis.
                missile.GetComponent<Rigidbody>().AddForce(missile.transform.forward * bulletVelocity, ForceMode.VelocityChange);

                //Disable Collision
                foreach (var col in GetComponentsInChildren<Collider>())
                {
                    // Stops the new missile from colliding with the helicopter's own colliders as
                    // it spawns.
                    Physics.IgnoreCollision(missile.GetComponentInChildren<Collider>(), col);
                }

                //Sound
                MissileFireSound.spatialBlend = 0;
                MissileFireSound.Play();

                //Increment Index to next Missile.
                FireIndex += 1;

                if (FireIndex >= Missiles.Count)
                {
                    FireIndex = 0;

                    // Example: with 4 missiles and FireTime 1, the fourth shot at t=10 sets
                    // ReloadTime to 11, and NextFire also becomes 11.
                    ReloadTime = Time.time + FireTime;
                }

                NextFire = Time.time + FireTime;
            }
        }

    }
}
