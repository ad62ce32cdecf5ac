/*
 * Each frame, keeps this icon at Height above its parent's position, pointing straight down and
 * turned only with the parent's yaw.
 */
using UnityEngine;

public class MinimapIconUp : MonoBehaviour
{
    public float Height = 20;

    // Update is called once per frame
    void Update()
    {
        transform.eulerAngles = new Vector3(90, transform.parent.eulerAngles.y, 0);
        transform.position = new Vector3(transform.parent.position.x, Height, transform.parent.position.z);
    }
}
