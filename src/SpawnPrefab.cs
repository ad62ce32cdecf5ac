/*
 * Spawns one copy of a prefab at this object's position and rotation on Start, and shows the spawn
 * point as a grey cube in the editor.
 */
using UnityEngine;

public class SpawnPrefab : MonoBehaviour {
	public GameObject SpawnOnAwake;
	
	// Use this for initialization
	void Start () 
	{
		Instantiate(SpawnOnAwake, transform.position, transform.rotation);
	}

	void Update () 
	{
	
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.gray;
		Gizmos.DrawCube(transform.position, new Vector3(1.0f, 1.0f, 1.0f));
	}
}
