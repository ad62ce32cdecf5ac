/*
 * Draws editor gizmos showing whether this object's Rigidbody is simulated and awake or asleep.
 */
using UnityEngine;

public class RigidbodyGizmo : MonoBehaviour
{
    public bool IsSleeping;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// No Rigidbody or a kinematic one draws nothing; awake draws a red 2-unit cube inside a 5-unit
    /// wire cube, asleep a blue 1-unit cube.
    /// </summary>
    void OnDrawGizmos()
    {
        Rigidbody body = GetComponent<Rigidbody>();
        if (body != null)
        {
            // IsSleeping is refreshed only when gizmos are drawn, not in play updates.
            IsSleeping = body.IsSleeping();

            if (body.isKinematic == false)
            {
                if (IsSleeping == false)
                {
                    Gizmos.color = Color.red;
                    Gizmos.DrawCube(transform.position, new Vector3(2f, 2f, 2f));
                    Gizmos.DrawWireCube(transform.position, new Vector3(5f, 5f, 5f));
                }
                else
                {
                    Gizmos.color = Color.blue;
                    Gizmos.DrawCube(transform.position, new Vector3(1f, 1f, 1f));
                }
            }
        }
    }
}
