/*
 * Fades the LensFlare on the same GameObject from its starting brightness to zero over
 * flareFadeSeconds, then destroys both the flare and this component.
 */
using UnityEngine;

namespace DestroyIt
{
    public class FlareFadeOut : MonoBehaviour
    {
        private float startBrightness;
        private LensFlare flare;

        [Range(0, 10)] public float flareFadeSeconds = 5;

        private void Start()
        {
            flare = GetComponent<LensFlare>();
            startBrightness = flare.brightness;
        }

        private void Update()
        {
            // The step is deltaTime*startBrightness/flareFadeSeconds, so a brightness of 2 over 5
            // seconds drops 0.4 per second and reaches zero at 5 seconds.
            flare.brightness -= Mathf.Clamp01(Time.deltaTime/(flareFadeSeconds/startBrightness));

            // Done fading - destroy this.
            if (flare.brightness <= 0)
            {
                Destroy(flare);
                Destroy(this);
            }
        }
    }
}
