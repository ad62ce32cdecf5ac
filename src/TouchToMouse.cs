using UnityEngine;

public class TouchToMouse : MonoBehaviour
{
    private void Update()
    {
        // This fires a ray using the position of the main camera
        Ray camRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        // The ray comes from the mouse position, so every touch this frame hits the same object.
        foreach (Touch TouchControl in Input.touches)
        {
            RaycastHit floorHit;
            if (Physics.Raycast(camRay, out floorHit))
            {
                // Only the Began phase clicks, so a held touch fires once.
                if (TouchControl.phase == TouchPhase.Began)
                {
                    floorHit.transform.gameObject.SendMessage("OnMouseDown");
                }
            }
        }
    }
}
