/*
 * Tints a renderer each frame between two colours by the slider's value, From at 0 and To at 1.
 */
using UnityEngine;

namespace NewtonVR.Example
{
    public class NVRExampleColorSlider : MonoBehaviour
    {
        public Color From;
        public Color To;
        public Renderer Result;
        public NVRSlider Slider;

        private void Update()
        {
            this.Result.material.color = Color.Lerp(this.From, this.To, this.Slider.CurrentValue);
        }
    }
}
