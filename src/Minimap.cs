/*
 * Keeps an orthographic minimap camera above the RTS camera's look-at point, applying the zoom
 * value as its orthographic size every frame.
 */
using UnityEngine;

public class Minimap : MonoBehaviour
{
    private Camera cam;
    private RtsCamera target;

    public float zoom = 100f;
    public float height = 40f;
    public float minZoom = 20f;
    public float maxZoom = 100f;
    public float step = 20f;

    private void Awake()
    {
        cam = gameObject.GetComponent<Camera>();
        target = FindObjectOfType<RtsCamera>();
    }

    private void Update()
    {
        if ( zoom != cam.orthographicSize )
        {
            cam.orthographicSize = zoom;
        }

        if ( target != null )
        {
            transform.position = new Vector3(target.LookAt.x, height, target.LookAt.z);
            // Looks straight down and copies the RTS camera's yaw, so the map turns with the view.
            transform.eulerAngles = new Vector3(90, target.transform.eulerAngles.y, 0);
        }
    }
}
