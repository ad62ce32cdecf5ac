/*
 * Turns the light on this object on or off each frame to match the switch's current state.
 */
using UnityEngine;

namespace NewtonVR.Example
{
    public class NVRExampleSwitchResult : MonoBehaviour
    {
        public NVRSwitch Switch;

        private Light SpotLight;

        private void Awake()
        {
            this.SpotLight = this.GetComponent<Light>();
        }

        private void Update()
        {
            this.SpotLight.enabled = this.Switch.CurrentState;
        }
    }
}
