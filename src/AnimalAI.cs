/*
 * Makes an Animal wander and flee. The BehaviorCheck coroutine, guarded so only one runs at a
 * time, pauses and then picks a random nearby targetSpot. Update starts one whenever no target
 * exists and drops targets that are reached, too far, blocked or have no ground ahead. While the
 * camera's scary follow target is close, the animal runs away from it for 6 seconds, and then the
 * wander state is cleared.
 */
using UnityEngine;
using System.Collections;

public class AnimalAI : MonoBehaviour {

	private Animal animal;

	[Header("Behavior")]
	public float minPauseTime = 2;
	public float maxPauseTime = 5;
	public float giveUpDistance = 12;
	public float scareDistance = 10;

	private Vector3? targetSpot = null;
	[Header("Scared")]
	private bool isScared = false;
	private GameObject scaredOf = null;

	private float ScaredOffTime = 0;

	private bool doingBehaviorCheck;

	// Use this for initialization
	void Start () {
		animal = GetComponent<Animal>();

		StartCoroutine(BehaviorCheck(true));
	}

	void Awake() {
		isScared = false;
	}

	void OnDisable() {
		targetSpot = null;
		// Deactivating the object stops a running pause, so its guard is cleared here too.
		doingBehaviorCheck = false;
	}

	void Update() {
		if (animal.dead)
			DestroyImmediate(this);
		else {
		DoScareChecks();

		if (!isScared) {
			animal.moveSpeed = animal.walkSpeed;

			if (targetSpot == null) {
				StartCoroutine(BehaviorCheck(false));
			} else {
				Vector3 dir = (Vector3) targetSpot - transform.position;
				animal.SetMovement(dir.normalized);
				if (new Vector2(dir.x, dir.z).magnitude < 0.25f || dir.magnitude > giveUpDistance)
					targetSpot = null;

				// Drops the target if something lies within 2.75 half-depths ahead, or if no
				// ground is found within 3 units below a point 1.5 half-depths ahead.
				if (Physics.SphereCast(new Ray(transform.position, dir.normalized), 0.2f, animal.bodyCollider.bounds.extents.z * 2.75f, ~0, QueryTriggerInteraction.Ignore))
					targetSpot = null;

				if (!Physics.Raycast(transform.position + dir.normalized * animal.bodyCollider.bounds.extents.z * 1.5f, Vector3.down, 3, ~0, QueryTriggerInteraction.Ignore))
					targetSpot = null;
			}
		} else {
			if (scaredOf != null) {
				animal.SetMovement((transform.position - scaredOf.transform.position).normalized);
			}
		} 
		}
	}

	private IEnumerator BehaviorCheck(bool skipPause) {
		if (!doingBehaviorCheck) {
			doingBehaviorCheck = true;
			targetSpot = null;
			
			if (Random.value > 0.3f) {
				animal.PlaySound(false);
			}
			
			if (!skipPause) {
				float pauseTime = Random.Range(minPauseTime, maxPauseTime);
				float timer = 0;
				
				while (timer < pauseTime) {
					if (isScared) {
						doingBehaviorCheck = false;
						yield break;
					}
			
					yield return null;
					timer += Time.deltaTime;
				}
			}
			
			if (!isScared) {
				// New target within ±5 units on x and z of the current position.
				targetSpot = transform.position + Vector3.forward * Random.Range(-5f, 5f) + Vector3.right * Random.Range(-5f, 5f);
			}
			doingBehaviorCheck = false;
		}
	}


	void DoScareChecks() {
		bool justScared = false;
		
		if (RtsCamera.Instance != null && RtsCamera.Instance.FollowTarget != null && RtsCamera.Instance.FollowTarget.GetComponent<Entity>().IsScary) {
			bool doScare = CheckScareDistance(RtsCamera.Instance.FollowTarget.gameObject.transform.position, transform.position);
			if (!isScared && doScare) {
				isScared = true;
				// The jump lasts one frame: on the next call, the check below clears it.
				animal.SetJumping(true);
				justScared = true;
				scaredOf = RtsCamera.Instance.FollowTarget.gameObject;
				
				ScaredOffTime = Time.timeSinceLevelLoad + 6;
			}
		}
		
		if (isScared) {
			animal.moveSpeed = animal.walkSpeed;

			if (animal.jumping && !justScared)
				animal.SetJumping(false);

			if (ScaredOffTime < Time.timeSinceLevelLoad) {
				isScared = false;
				scaredOf = null;
				targetSpot = null;
				doingBehaviorCheck = false;

			}
		}
	}

	public bool CheckScareDistance(Vector3 threatPosition, Vector3 ownPosition) {
		
		// Checks a square, not a circle: with scareDistance 10, a threat 9 away on both x and z
		// (about 12.7 away) still scares.
		if (Mathf.Abs(threatPosition.x - ownPosition.x) < scareDistance && Mathf.Abs(threatPosition.z - ownPosition.z) < scareDistance)
			return true;
		else
			return false;
	}
}
