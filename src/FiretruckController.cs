/*
 * Aims a water cannon and fires it while the fire button or gamepad trigger is held. Each frame
 * the gun rotator looks at a point above the camera's view, clamped to between 0 and 50 units
 * above the gun along the truck's up. While firing, the particles and looping sound run, and a
 * water cube is launched each waterCubeDelay. The cube is tagged with the truck's root Entity
 * through FromEntity and removed after 4 seconds. Releasing the button stops the sound and the
 * emission.
 */
using UnityEngine;

using UnityStandardAssets.CrossPlatformInput;

public class FiretruckController : MonoBehaviour {
	[Header("Water Gun")]
	public GameObject waterGunRotator;
	public ParticleSystem[] waterCFX;
	public GameObject waterCube;
	public AudioClip WaterClip;
	private AudioSource WaterAudioSource;
	private float waterCubeTime;
	public float waterCubeDelay = 0.25f;

	void Awake()
	{
		// Emission starts off so nothing sprays before the first press.
		for (int i = 0; i < waterCFX.Length; i++)
		{
			ParticleSystem.EmissionModule emitter = waterCFX[i].emission;
			emitter.enabled = (false);
		}
	}

	// Use this for initialization
	void Start () {
		WaterAudioSource = UISounds.CreateAudioSource(transform, WaterClip, true);
	}

	void LateUpdate()
	{
		// This is 30 units along the camera's view, tilted 30 degrees upward about the camera's
		// right axis.
		Vector3 aimPoint = (Camera.main.transform.position + (Quaternion.AngleAxis(-30, Camera.main.transform.right) * (Camera.main.transform.forward * 30)));
		float aimHeight = Vector3.Dot(aimPoint - transform.position, transform.up);
		float gunHeight = Vector3.Dot(waterGunRotator.transform.position - transform.position, transform.up);

		// For example, a gap of -5 raises the point by 5 to the gun's height, and a gap of 70 adds
		// 50 - 70 = -20, which caps it at 50.
		if (aimHeight - gunHeight < 0)
		{
			aimPoint += transform.up * (gunHeight - aimHeight);
		}
		else if (aimHeight - gunHeight > 50)
		{
			aimPoint += transform.up * (50 - (aimHeight - gunHeight));
		}
		waterGunRotator.transform.LookAt(aimPoint);

		if (Input.GetButton("Firegun") || Input.GetAxis("Firegun Gamepad") > 0.1f)
		{
			foreach (ParticleSystem psy in waterCFX)
			{
				// Emission is only written when its state has to change.
				if (psy.emission.enabled == false)
				{
					ParticleSystem.EmissionModule emitter = psy.emission;
					emitter.enabled = (true);
				}
			}

			if (!WaterAudioSource.isPlaying)
			{
				WaterAudioSource.Play();
			}

			// timeSinceLevelLoad restarts with each level, so the spawn timer counts from the
			// start of the level.
			if (waterCubeTime < Time.timeSinceLevelLoad)
			{
				waterCubeTime = Time.timeSinceLevelLoad + waterCubeDelay;
				GameObject newWaterCube = Instantiate(waterCube, waterGunRotator.transform.position, transform.rotation);
				newWaterCube.SetActive(true);
				Collider newWaterCubeColl = newWaterCube.GetComponent<Collider>();
				// The new cube ignores every collider under the truck's root, so it cannot hit the
				// vehicle that fired it.
				Collider[] allColls = transform.root.GetComponentsInChildren<Collider>();
				for (int i = 0; i < allColls.Length; i++)
				{
					Physics.IgnoreCollision(newWaterCubeColl, allColls[i]);
				}
				newWaterCube.GetComponent<Rigidbody>().AddForce(waterGunRotator.transform.forward * 20, ForceMode.Impulse);
				
				Destroy(newWaterCube, 4f);
				
				FromEntity fromEntity = newWaterCube.AddComponent<FromEntity>();
				fromEntity.Entity = transform.root.GetComponent<Entity>();
			}
		}
		else
		{

			if (WaterAudioSource.isPlaying)
			{
				WaterAudioSource.Stop();
			}

			foreach (ParticleSystem psy in waterCFX)
			{
				if (psy.emission.enabled == true)
				{
					ParticleSystem.EmissionModule emitter = psy.emission;
					emitter.enabled = (false);
				}
			}
		}
	}
}
