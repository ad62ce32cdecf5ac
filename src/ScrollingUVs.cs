/*
 * In LateUpdate, scrolls the texture offset of one of this renderer's materials by uvAnimationRate
 * units per second.
 */
using UnityEngine;

public class ScrollingUVs : MonoBehaviour
{
    private Vector2 uvOffset = Vector2.zero;
    public int materialIndex;
    public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
    public string textureName = "_MainTex";

    void LateUpdate()
    {
        // The offset keeps growing even while the renderer is disabled, so the scroll position
        // keeps moving. For example, a rate of (1, 0) after 2.5 s gives (2.5, 0), which looks like
        // (0.5, 0) on a repeating texture.
        uvOffset += (uvAnimationRate * Time.deltaTime);
        if (GetComponent<Renderer>().enabled)
        {
            GetComponent<Renderer>().materials[materialIndex].SetTextureOffset(textureName, uvOffset);
        }
    }
}
