/*
 * Draws an editor gizmo for a city part laid out on a 12-unit grid: a flat white slab covering
 * Size cells, plus a yellow box at each connection point.
 */
using System.Collections.Generic;
using UnityEngine;

public class CityPart : MonoBehaviour {
    public Vector2 Size;
    public List<Vector2> ConnectionPoints;


    void Start () {
	
	}
	
	void Update () {
	
	}

    void OnDrawGizmos()
    {
        // Using the object's matrix makes the gizmo follow the part's position, rotation and
        // scale.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = Color.white;
        // Size is cut down to whole cells, so Size (2.7, 1) draws a slab 24 by 12.
        Gizmos.DrawCube(Vector3.zero, new Vector3(12 * (int)Size.x, 1, 12 * (int)Size.y));
        Gizmos.DrawWireCube(Vector3.zero, new Vector3(12 * (int)Size.x, 1, 12 * (int)Size.y));

        Gizmos.color = Color.yellow;
        for (int i = 0; i < ConnectionPoints.Count; i++)
        {
            // Points are given in cell units; (1, 0) draws a 12×6×12 box centred at local (12, 12,
            // 0).
            Gizmos.DrawCube(new Vector3(ConnectionPoints[i].x, 1, ConnectionPoints[i].y) * 12, new Vector3(12, 6, 12));
        }
    }
}
