/*
 * EndLevel switches this camera from player control to an orbit: it disables mouse and key control
 * and aims the RtsCamera using Engine settings, and FixedUpdate then turns it 0.1 each step.
 */
using UnityEngine;

public class EndOfLevelOrbit : MonoBehaviour {

    public bool StartRotating = false;
    private RtsCamera Cam;

	// Use this for initialization
	void Start () 
    {
	    
	}

    public void EndLevel()
    {
        this.GetComponent<RtsCameraMouse>().enabled = false;
        this.GetComponent<RtsCameraKeys>().enabled = false;

        Cam = this.GetComponent<RtsCamera>();

        if (Engine.Instance.LevelOrbit != null)
        {
            Cam.LookAt = Engine.Instance.LevelOrbit.position;
        }
        Cam.MaxDistance = 200;
        Cam.Distance = Engine.Instance.OrbitDistance;
        Cam.Tilt = 45;
        StartRotating = true;
    }

    void FixedUpdate()
    {
        // Cam is assigned only in EndLevel, which sets this flag after it.
        if (StartRotating)
            Cam.Rotation += .1f;
    }

	// Update is called once per frame
	void Update () 
    {
	
	}
}
