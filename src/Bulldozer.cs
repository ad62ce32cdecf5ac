/*
 * While key 1 or key 3 is held, tilts the Shield transform about its local X axis at
 * ShieldRotateSpeed degrees per second, within a narrow window around zero.
 */
using UnityEngine;
using DestroyIt;

public class Bulldozer : MonoBehaviour
{
    public Transform Shield;
    public float ShieldRotateSpeed = 20.0f;

    void Start ()
    {

	}
	
	void Update ()
    {
        if (Input.GetKey(KeyCode.Alpha1)) //Up
        {
            RotateMesh(1);
        }

        if (Input.GetKey(KeyCode.Alpha3)) //Down
        {
            RotateMesh(-1);
        }
    }

    public void RotateMesh(int direction) // 1 = Up, -1 = Down
    {
        if (Shield != null)
        if ((Shield.localEulerAngles.x <= 10 || Shield.localEulerAngles.x >= 314) && direction == 1 || (Shield.localEulerAngles.x >= 315 || Shield.localEulerAngles.x <= 11) && direction == -1)
        {
            Shield.Rotate(new Vector3(1, 0, 0), Time.deltaTime * ShieldRotateSpeed * direction, Space.Self);
        }
    }
}
