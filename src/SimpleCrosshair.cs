/*
 * Draws a crosshair texture centred on the screen at 80% opacity on each GUI pass, and keeps the
 * most recently awakened instance in a static field.
 */
using UnityEngine;

public class SimpleCrosshair : MonoBehaviour
{
    public static SimpleCrosshair Instance;

    public Texture m_ImageCrosshair;

    public void Awake()
    {
        Instance = this;
    }

    void OnGUI()
    {
        GUI.color = new Color(1f, 1f, 1f, 0.8f);
        GUI.DrawTexture(new Rect(Screen.width * 0.5f - m_ImageCrosshair.width * 0.5f, Screen.height * 0.5f - m_ImageCrosshair.height * 0.5f, m_ImageCrosshair.width, m_ImageCrosshair.height), m_ImageCrosshair);

        GUI.color = Color.white;
    }
}
