/*
 * Reacts to colliders named "RearTrigger": on entry it spawns a splash at their position and a
 * ripple attached to them, and on exit it destroys that ripple by its clone name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class WaterSplash : MonoBehaviour 
{
	private void OnTriggerEnter(Collider c)
	{
		if(c.transform.name == "RearTrigger")
		{
			// Both prefabs are loaded by name from Resources; the splash is not parented, so it
			// stays where the entry happened.
			GameObject splash = Instantiate(Resources.Load("WS_Splash") as GameObject);
			splash.transform.position = c.transform.position;

			GameObject ripple = Instantiate(Resources.Load("WS_Ripple") as GameObject);
			// Parenting the ripple at local zero makes it move with the trigger until exit.
			ripple.transform.parent = c.transform;
			ripple.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		}
	}
	
	private void OnTriggerExit(Collider c)
	{
		if(c.transform.name == "RearTrigger")
		{
			// Instantiate adds "(Clone)" to the name, which this lookup matches; each exit removes
			// only one ripple.
			Destroy(c.transform.FindChild("WS_Ripple(Clone)").gameObject);
		}
	}
}
