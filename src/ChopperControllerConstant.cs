using UnityEngine;

/// <summary>
/// Empty component; adding it changes nothing.
/// </summary>
public class ChopperControllerConstant : MonoBehaviour {
	
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        
	}

    }
