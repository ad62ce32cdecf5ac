using UnityEngine;

public class ChopperJoystick : MonoBehaviour
{
    public GameObject JoystickPaddle;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Mouse movement is clamped to ±2 and scaled by 5, so the paddle tilts at most 10° on each
        // axis.
        Quaternion UpperRot = Quaternion.Euler(Mathf.Clamp(Input.GetAxis("Mouse Y"), -2, 2) * 5, 0, Mathf.Clamp(-Input.GetAxis("Mouse X"), -2, 2) * 5);
        // Slerp eases the paddle toward the target each frame instead of snapping, and it drifts
        // back to upright when the mouse stops.
        JoystickPaddle.transform.localRotation = Quaternion.Slerp(JoystickPaddle.transform.localRotation, UpperRot, Time.deltaTime * 5);
    }
}
