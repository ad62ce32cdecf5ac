/*
 * Switches on the tornado spawner once a turned rigidbody has spun far enough. FixedUpdate
 * accumulates the turner's y angular velocity, and once the total passes requiredRotation in
 * either direction it lights the lamp, activates the effects and spawner, and fires the animator
 * trigger. Until then, Update scales the progress ring with the accumulated amount.
 */
using UnityEngine;

public class TornadoGenerator : MonoBehaviour
{
	float rotatedAmount;
	[Header ("Parts")]
	public float requiredRotation = 360f;
	public Rigidbody turner;
	public GameObject progress;
	public GameObject Light;
	public Material LightOnMaterial;
	public GameObject Spawner;
	public Animator Anim;
	public GameObject OpenFX;
	float lowestProgressScale = 9.9f;
	float fullProgressScale = 13.95f;

	bool isOn;

	void Update ()
	{
		if (!isOn)
		{
			float scale = ValbeMex.Linear (lowestProgressScale, fullProgressScale, Mathf.Clamp (Mathf.Abs (rotatedAmount), 0f, requiredRotation), requiredRotation);
			progress.transform.localScale = new Vector3 (scale, scale, 1f);
		}
	}

	void FixedUpdate ()
	{
		if (turner.angularVelocity.y != 0f)
		{
			// Raw angular velocity is summed once per fixed step without a time factor, and spins
			// in opposite directions cancel out.
			rotatedAmount += turner.angularVelocity.y;
			if (!isOn)
			{
				if (rotatedAmount > requiredRotation || rotatedAmount < -requiredRotation)
				{
					isOn = true;
					Light.GetComponent<Renderer>().material = LightOnMaterial;
					OpenFX.SetActive (true);
					Spawner.SetActive (true);
					progress.transform.localScale = new Vector3 (fullProgressScale, fullProgressScale, 1f);
					Anim.SetTrigger ("TurnOn");
				}
			}
		}
	}
}
