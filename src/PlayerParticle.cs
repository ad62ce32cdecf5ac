/*
 * Moves a ground aura marker to the point hit within 1000 units by the mouse ray, or by the
 * camera's forward ray in gamepad mode, easing toward that point each frame. The marker is hidden
 * while the camera is following something.
 */
using UnityEngine;

public class PlayerParticle : MonoBehaviour
{
    /// <summary>
    /// Holds the most recently awakened instance; a later one replaces it.
    /// </summary>
    public static PlayerParticle Instance;
    public RtsCamera cam;
    internal GameObject Particles;
    void Awake()
    {
        Instance = this;
        Particles = transform.FindChild("CFX_GroundAura").gameObject;
    }

    void Update()
    {
        // Turned back on every frame so that the follow check below decides visibility again each
        // time.
        Particles.SetActive(true);
        if (RtsCamera.Instance.IsFollowing)
        {
            Particles.SetActive(false);
            return;
        }
        RaycastHit hit;
        var ray = (Camera.main.ScreenPointToRay(Input.mousePosition));
        if (Engine.Instance.GamepadMode)
        {
            ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward); 
        }
        if (Physics.Raycast(ray, out hit, 1000f, GameSettings.Instance.PlayerParticleIgnoreLayers))
        {
            float speed = 5f;
            if (Engine.Instance.GamepadMode)
            {
                speed = 25;
            }
            // The lerp factor is speed × deltaTime; at 60 fps a speed of 5 covers about 8% of the
            // remaining gap per frame, and 25 covers about 42%. The 0.11 lift keeps the marker
            // just above the surface.
            transform.position = Vector3.Lerp(transform.position, hit.point + new Vector3(0, 0.11f, 0), speed * Time.deltaTime);
        }
    }
}
