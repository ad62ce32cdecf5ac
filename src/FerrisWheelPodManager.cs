/*
 * Shows all pods when the component is enabled. When it is disabled it hides them, but only while
 * the Entity on the same object is alive.
 */
using UnityEngine;

public class FerrisWheelPodManager : MonoBehaviour
{
    public FerrisWheelPod[] pods;
	public Entity entity;
	// Use this for initialization
	void Start ()
	{
		entity = GetComponent<Entity>();
	}
	
	public void OnEnable()
	{
		for (int i = 0; i < pods.Length; i++)
		{
			pods[i].gameObject.SetActive(true);
		}
	}

	public void OnDisable()
	{
		if (!entity.Dead)
		{
			for (int i = 0; i < pods.Length; i++)
			{
				pods[i].gameObject.SetActive(false);
			}
		}
	}
}
