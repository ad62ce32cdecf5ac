/*
 * Mirrors the letter spinner's current letter into this object's TextMesh every frame.
 */
using UnityEngine;

namespace NewtonVR.Example
{
    public class NVRExampleLetterResult : MonoBehaviour
    {
        public NVRLetterSpinner LetterSpinner;

        private TextMesh Text;

        private void Awake()
        {
            this.Text = this.GetComponent<TextMesh>();
        }

        private void Update()
        {
            this.Text.text = this.LetterSpinner.GetLetter();
        }
    }
}
