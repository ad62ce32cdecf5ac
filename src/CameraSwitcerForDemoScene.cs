using UnityEngine;

public class CameraSwitcerForDemoScene : MonoBehaviour {

	/// <summary>
	/// Only the first two entries are used, and each must have a Camera component.
	/// </summary>
	public GameObject[] Cameras;
	public CameraSwitcerForDemoScene()	{}
	// Use this for initialization
	void Start () {
		// The scene starts viewing through the second camera.
		Cameras[0].GetComponent<Camera>().enabled = false;
		Cameras[1].GetComponent<Camera>().enabled = true;
	}

	// Update is called once per frame
	void Update () 
	{
		// Each C press swaps which of the two cameras is enabled; if both are enabled, neither
		// branch runs.
		if (Input.GetKeyDown (KeyCode.C)&& Cameras[0].GetComponent<Camera>().enabled==false) 
		{
			Cameras[1].GetComponent<Camera>().enabled=false;
			Cameras[0].GetComponent<Camera>().enabled = true;
		}
		else if (Input.GetKeyDown (KeyCode.C)&& Cameras[1].GetComponent<Camera>().enabled==false) 
		{
			Cameras[0].GetComponent<Camera>().enabled = false;
			Cameras[1].GetComponent<Camera>().enabled=true;
		}
	}
}
