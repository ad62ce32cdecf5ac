/*
 * While the RTS camera follows this root and Jump is held, pushes the Rigidbody each physics step.
 */
using UnityEngine;
public class RobotJetpack : MonoBehaviour
{
    public float Force;
    void Start()
    {
    }
    private void FixedUpdate()
    {
        if (RtsCamera.Instance != null && RtsCamera.Instance._followTarget == transform.root && Input.GetButton("Jump"))
        {
            var body = GetComponent<Rigidbody>();
            // The vector is not normalized, so the push is 10 × Force forward and 1.1 × Force
            // upward.
            var fwd = new Vector3(0, 1.1f, 10);
            body.AddRelativeForce(fwd * Force);
        }
    }
}
