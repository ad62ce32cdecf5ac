using UnityEngine;

public class ShowBottom : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Editor-only flat green marker, 1×0.05×1, at this position.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawCube(transform.position, new Vector3(1.0f, 0.05f, 1.0f));
	}
}
