using UnityEngine;

public class TouchToMouse : MonoBehaviour
{
    private void Update()
    {
        foreach (Touch TouchControl in Input.touches)
        {
            // This fires a ray from the main camera through the touch's position
            Ray camRay = Camera.main.ScreenPointToRay(TouchControl.position);
            RaycastHit hit;
            if (Physics.Raycast(camRay, out hit))
            {
                // Only the Began phase clicks, so a held touch fires once.
                if (TouchControl.phase == TouchPhase.Began)
                {
                    hit.transform.gameObject.SendMessage("OnMouseDown");
                }
            }
        }
    }
}
