/*
 * Makes an idle ferris wheel alternate between a wait of 3 to 4 seconds and a spin of 10 to 12
 * seconds around world X. The first cycle is a wait. When the Entity dies, the wheel leaves its
 * pods on, removes the music object and then removes this component.
 */
using UnityEngine;

public class FerrisWheelNotFollowing : MonoBehaviour
{
	private Entity entity;
	private Rigidbody rbody;
	private FerrisWheel ferrisWheel;
	private FerrisWheelPodManager podManager;

	[Header("Idle Settings")]
	public float spinSpeed;
	private float waitTimer;
	private bool isWaiting;

	// Use this for initialization
	void Start ()
	{
		entity = GetComponent<Entity>();
		rbody = GetComponent<Rigidbody>();
		ferrisWheel = GetComponent<FerrisWheel>();
		podManager = GetComponent<FerrisWheelPodManager>();
	}

	void LateUpdate()
	{
		if (!entity.Dead)
		{
			if (waitTimer < Time.time)
			{
				if (!isWaiting)
				{
					waitTimer = Time.time + Random.Range(3f, 4f);
					isWaiting = true;
				}
				else
				{
					waitTimer = Time.time + Random.Range(10f, 12f);
					isWaiting = false;
				}
			}
			if (!isWaiting)
			{
				rbody.AddTorque(spinSpeed * Time.deltaTime, 0, 0, ForceMode.VelocityChange);
			}
		}
		else
		{
			// Enabling shows the pods. Disabling right after skips the hiding because the entity
			// is dead, so the pods end up active.
			podManager.enabled = true;
			podManager.enabled = false;
			Destroy(ferrisWheel.circusThemeLoop.gameObject);
			Destroy(this);
		}
	}
}
