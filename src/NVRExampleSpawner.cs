/*
 * Each frame, while the button reports ButtonDown, clones the assigned object and moves the clone
 * to the spawn point's position.
 */
using UnityEngine;

public class NVRExampleSpawner : MonoBehaviour
{
	public NewtonVR.NVRButton Button;
	public GameObject ToCopy;
	public Transform SpawnLocation;

	private void Update()
	{
		if (this.Button.ButtonDown)
		{
			GameObject clone = GameObject.Instantiate(this.ToCopy);
			clone.transform.position = this.SpawnLocation.position;
		}
	}
}
