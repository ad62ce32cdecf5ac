using UnityEngine;

/// <summary>
/// A water jet along its forward axis: while not Off its particles run and the water pushes the
/// first body within Range ahead (not the hydrant's own).
/// </summary>
public class Hose : MonoBehaviour
{
	public bool Off = true;
	public float Range = 30;
	public float Force = 100;

	ParticleSystem water;

	void Awake()
	{
		water = GetComponentInChildren<ParticleSystem>();
	}

	void Update()
	{
		if (water == null)
			return;
		if (Off && water.isPlaying)
			water.Stop();
		else if (!Off && !water.isPlaying)
			water.Play();
	}

	void FixedUpdate()
	{
		if (Off)
			return;
		RaycastHit nearest = new RaycastHit();
		float distance = Range;
		foreach (RaycastHit hit in Physics.RaycastAll(transform.position, transform.forward, Range, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
		{
			if (hit.distance < distance && !hit.collider.transform.IsChildOf(transform.root))
			{
				distance = hit.distance;
				nearest = hit;
			}
		}
		if (nearest.rigidbody != null && !nearest.rigidbody.isKinematic)
			nearest.rigidbody.AddForceAtPosition(transform.forward * Force, nearest.point);
	}
}
