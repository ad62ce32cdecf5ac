/*
 * Covers the screen with a texture of startColor and fades it out over fadeLength seconds. Start
 * builds the texture, Update lowers the alpha, and OnGUI draws it until the texture and this
 * component are destroyed.
 */
using UnityEngine;

namespace DestroyIt
{
    public class FadeIn : MonoBehaviour
    {
        private Texture2D blackTexture;

        public Color startColor = Color.black;

        [Range(0,10)]
        public float fadeLength = 2;

        private float alphaFadeValue = 1f;


        private void Start()
        {
            blackTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            blackTexture.SetPixel(0, 0, startColor);
            blackTexture.Apply();
        }

        private void Update()
        {
            // Each frame removes deltaTime/fadeLength, so with fadeLength 2 the alpha falls from 1
            // to 0 in about 2 seconds; Clamp01 caps a single step at 1.
            alphaFadeValue -= Mathf.Clamp01(Time.deltaTime/fadeLength);

            // Done fading - destroy this.
            if (alphaFadeValue <= 0)
            {
                Destroy(blackTexture);
                Destroy(this);
            }
        }

        private void OnGUI()
        {
            GUI.color = new Color(alphaFadeValue, alphaFadeValue, alphaFadeValue, alphaFadeValue);
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), blackTexture);
        }
    }
}
