using UnityEngine;

public class GuyPlacement : MonoBehaviour
{

    public bool Used;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Draws a blue sphere of radius 2 at the spawn point in the editor only; it is hidden during
    /// play.
    /// </summary>
    void OnDrawGizmos()
    {

        if (!Application.isPlaying)
        {
            Gizmos.color = Color.blue;

            Gizmos.DrawSphere(this.transform.position, 2f);
        }
    }
}
