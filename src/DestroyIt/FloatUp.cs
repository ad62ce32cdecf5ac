/*
 * Moves its GameObject upward in fixed steps of floatSpeed world units, one step per 0.05-second
 * check.
 */
using UnityEngine;

namespace DestroyIt
{
    public class FloatUp : MonoBehaviour
    {
        private float nextUpdateCheck;

        [Range(0, 10)]
        public float floatSpeed = 5;

        private float checkFrequency = 0.05f;

        private void Start()
        {
            nextUpdateCheck = Time.time + checkFrequency;
        }

        private void Update()
        {
            // Easier on performance - only check every .05 seconds.
            if (Time.time > nextUpdateCheck)
            {
                // The step is not scaled by elapsed time; at most about 20 steps run per second,
                // so speed 5 gives up to roughly 100 units per second.
                gameObject.transform.position += Vector3.up*floatSpeed;
                nextUpdateCheck = Time.time + checkFrequency;
            }
        }
    }
}
