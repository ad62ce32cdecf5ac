/*
 * Rights a vehicle when the player whose camera follows it presses flip. It acts only while the
 * vehicle is crashing, or at any time when there is no VehicleParent.
 */
using UnityEngine;

public class HelicopterFlip : MonoBehaviour {

    public float YAdd;

    private Entity Ent;

	// Use this for initialization
	void Start () {

        Ent = GetComponent<Entity>();

    }

    // Update is called once per frame
    void Update () {

        bool Crash = true;

        if (GetComponent<VehicleParent>() != null)
        {
            Crash = GetComponent<VehicleParent>().crashing;
        }

        if (Crash)
        {
            if (Engine.Instance.IsFollowingEnt(Ent))
            {

                if (Input.GetButtonDown("Flip Car") || Input.GetAxis("Flip Car Gamepad") >= 1)
                {

                    // The flip happens only when the roll is between 65 and 295 degrees, so tilts
                    // up to 65 degrees either way are left alone. The roll is then cleared, the
                    // vehicle lifted by YAdd and its motion stopped.
                    if (transform.localEulerAngles.z > 45 + 20)
                    {

                        if (transform.localEulerAngles.z < 360 - (45 + 20))
                        {

                            transform.rotation = Quaternion.Euler(transform.localEulerAngles.x, transform.localEulerAngles.y, 0);

                            transform.position = new Vector3(transform.position.x, transform.position.y + YAdd, transform.position.z);

                            transform.GetComponent<Rigidbody>().velocity = Vector3.zero;

                            transform.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

                        }

                    }

                }

            }
        }

    }

}
