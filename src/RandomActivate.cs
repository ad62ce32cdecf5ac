/*
 * On Start, activates one randomly chosen entry of objects; an empty array does nothing, and
 * integer Random.Range never returns Length.
 */
using UnityEngine;

public class RandomActivate : MonoBehaviour 			
{
	public GameObject[] objects;

	void Start()
	{
		if (objects.Length > 0)
		{
			objects[Random.Range(0, objects.Length)].SetActive(true);
		}
	}
}
