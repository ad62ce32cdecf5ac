using UnityEngine;

/// <summary>
/// CockpitCam reads rotationX and rotationY and sets freeCam, so these values stay 0 unless free
/// look is on.
/// </summary>
public class CockpitLook : MonoBehaviour {
	//This script is added to a camera within the cockpit of the chopper, which allows you to move the mouse around while flying as a helicopter
	//while still flying in the direction you were previously, this allows tracking of helicopters etc//

	[HideInInspector]
	public bool freeCam = false;//This is set by CockpitCam and checked here in FixedUpdate//
	[HideInInspector]
	public float rotationY = 0.0f;
    [HideInInspector]
    public float rotationX = 0.0f;

	public float sensitivityX = 1.0f;
    public float sensitivityY = 1.0f;

    public float minimumX = -30.0f;
    public float maximumX = 30.0f;

    public float minimumY = -30.0f;
    public float maximumY = 30.0f;

    void FixedUpdate() {
    //To rotate the camera when right clicking with the mouse
    if (freeCam)
    {
        //Get information about the chopper's rotation and lerp the rotation towards it while adding the mouse movement to the rotation//
        if (transform.localEulerAngles.y < 180.0f) {
            // localEulerAngles.y runs from 0 to 360, so angles of 180 and over are shifted down by
            // 360 below. For example, 350 becomes -10, which lets the 30 degree clamp work around
            // zero.
            rotationX = Mathf.Lerp(rotationX, transform.localEulerAngles.y + Input.GetAxis ("Mouse X") * sensitivityX, Time.deltaTime * 5);
            rotationX = Mathf.Clamp (rotationX, minimumX, maximumX);
        } else {
            rotationX = Mathf.Lerp(rotationX, transform.localEulerAngles.y - 360.0f + Input.GetAxis ("Mouse X") * sensitivityX, Time.deltaTime * 5);
            rotationX = Mathf.Clamp (rotationX, minimumX, maximumX);
        }

        // Vertical look adds raw mouse movement each step instead of easing toward the camera
        // angle.
        rotationY += Input.GetAxis ("Mouse Y") * sensitivityY;
		rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
    } else {
        //Reset values back to 0 otherwise it moves the camera too much//
        rotationX = 0;
        rotationY = 0;
	}
  }
}
