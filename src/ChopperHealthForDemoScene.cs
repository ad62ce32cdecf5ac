using UnityEngine;
using System.Collections;

public class ChopperHealthForDemoScene : MonoBehaviour {
	//This is a script to destroy the player chopper when you crash in the demo scene with the GUI//

	private Vector3 chopperSpawnLocation;
	//A prefab to instantiate after destruction//
	public GameObject detonationPrefab;
	bool restartingNow = false;
	
	
	void Start () {
		//Hides the cursor//
		Cursor.visible = false;
		
		//This is where the player chopper will spawn when it damages, this should always be where the helicopter is at the start//
		chopperSpawnLocation = transform.position;
	}
	
	
	void OnCollisionEnter(Collision col) {
        // Only impacts with a relative speed above 15 count as crashes, and gentler touches are
        // ignored, as is every impact while a restart is already under way.
        if (col.relativeVelocity.magnitude > 15 && !restartingNow)
        {
            DestroyChopper();
        }
	}
	
	void DestroyChopper() {
		
		//set this variable to true so our RestartChopper Coroutine will activate//
		restartingNow = true;
		
		//Turn off chopper scripts//
		GetComponent<ChopperController>().enabled = false;
		
		//Spawn prefab//
		Instantiate(detonationPrefab, transform.position, transform.rotation);
		
		//Call the restart chopper coroutine//
		StartCoroutine(RestartChopper(2f));
	}
	
	
	/// <summary>
	/// After the move the rigidbody stays kinematic for two seconds, so it sits still at the spawn
	/// point before physics resumes.
	/// </summary>
	IEnumerator RestartChopper(float timer) {
		if(restartingNow) {
			//Wait so we don't respawn the chopper straight away as it's not destroyed straight away//
			yield return new WaitForSeconds(timer);
			
			//Make the chopper kinematic while it resets so it doesn't get screwy and fly all over the place//
			GetComponent<Rigidbody>().isKinematic = true;
			
			//Reset the chopper position back to the spawn position and reset rotation//
			transform.position = chopperSpawnLocation;
			// Identity rotation sets the chopper upright and level, whatever rotation it started
			// with.
			transform.rotation = Quaternion.identity;
			
			//Turn on chopper scripts and wait//
			GetComponent<ChopperController>().enabled = true;
			yield return new WaitForSeconds(2.0f);
			//Turn kinematic off again so physics applies and turn the coroutine off//
			GetComponent<Rigidbody>().isKinematic = false;
			restartingNow = false;
		}
	}
	
	void OnTriggerEnter(Collider collider) {
		//Reset the chopper position back to the spawn position if it collides with water or an out of bounds area//
		if(!restartingNow && (collider.transform.tag == "WaterLevel" || collider.transform.tag == "OutOfBounds")) {
			restartingNow = true;
			// Water and out of bounds resets skip the explosion and the delay, and the controller
			// is never disabled.
			StartCoroutine(RestartChopper(0.0f));
		}
	}
}
