/*
 * Turns the Raise and Lower axes into a clamped angle and, on physics steps with input, rotates
 * both bridge halves by it relative to this transform, one yawed -90 and one +90.
 */
using UnityEngine;

public class DrawBridge : MonoBehaviour {

    private float DrawbridgeLevel;
    public GameObject Bridge1, Bridge2;
    public float raiseRate = 0.18f;

    void Start()
    {
        DrawbridgeLevel = 0;
    }

    void FixedUpdate()
    {
        var shift = (Input.GetAxis("Raise") - Input.GetAxis("Lower"));

        if (shift != 0)
        {
            // A full Raise at the default 0.18 adds 0.18 per step, so going from 0 to 110 takes
            // about 611 steps.
            DrawbridgeLevel += shift * raiseRate;
            if (DrawbridgeLevel > 110)
                DrawbridgeLevel = 110;
            if (DrawbridgeLevel < -85)
                DrawbridgeLevel = -85;

            if (Bridge1 != null)
            {
                Bridge1.GetComponent<Rigidbody>().MoveRotation(transform.rotation * Quaternion.Euler(0, -90, -DrawbridgeLevel));
            }

            if (Bridge2 != null)
            {
                Bridge2.GetComponent<Rigidbody>().MoveRotation(transform.rotation * Quaternion.Euler(0, 90, -DrawbridgeLevel));
            }
        }
    }
}
