/*
 * Builds an opaque colour from three sliders, one per channel, and applies it to the renderer's
 * material each frame.
 */
using UnityEngine;

namespace NewtonVR.Example
{
    public class NVRExampleRGBResult : MonoBehaviour
    {
        public NVRSlider SliderRed;
        public NVRSlider SliderGreen;
        public NVRSlider SliderBlue;
        public Renderer Result;

        private void Update()
        {
            this.Result.material.color = new Color(this.SliderRed.CurrentValue, this.SliderGreen.CurrentValue, this.SliderBlue.CurrentValue);
        }
    }
}
