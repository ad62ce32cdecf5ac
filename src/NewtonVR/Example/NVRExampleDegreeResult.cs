/*
 * Shows the knob's local yaw as a truncated whole number of degrees, 0 to 359, refreshed every
 * frame.
 */
using UnityEngine;

namespace NewtonVR.Example
{
    public class NVRExampleDegreeResult : MonoBehaviour
    {
        public NVRInteractableItem Knob;

        private TextMesh Text;

        private void Awake()
        {
            this.Text = this.GetComponent<TextMesh>();
        }

        private void Update()
        {
            this.Text.text = ((int)this.Knob.transform.localEulerAngles.y).ToString();
        }
    }
}
