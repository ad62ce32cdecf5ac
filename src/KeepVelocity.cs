using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On a heavy entity: what it breaks does not slow it. A breaking object calls SaveVelocity on
/// impact, which keeps the velocity from before the hit; the next physics step gives it back if
/// the body got slower. Not before DisableTime (level time), so a blast or a throw changes it.
/// </summary>
public class KeepVelocity : MonoBehaviour
{
	public List<Vector3> SavedVelocities = new List<Vector3>();
	public float DisableTime;

	Rigidbody body;
	Vector3 lastVelocity;	//as it was before this step's hits

	void Awake()
	{
		body = GetComponent<Rigidbody>();
	}

	public void SaveVelocity()
	{
		SavedVelocities.Add(lastVelocity);
	}

	void FixedUpdate()
	{
		if (SavedVelocities.Count > 0 && DisableTime < Time.timeSinceLevelLoad)
		{
			Vector3 kept = SavedVelocities[0];
			foreach (Vector3 velocity in SavedVelocities)
			{
				if (velocity.sqrMagnitude > kept.sqrMagnitude)
					kept = velocity;
			}
			if (body.velocity.sqrMagnitude < kept.sqrMagnitude)
				body.velocity = kept;
		}
		SavedVelocities.Clear();
		lastVelocity = body.velocity;
	}
}
