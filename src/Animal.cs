/*
 * Drives a physics-based creature. A controller calls SetMovement and SetJumping every frame,
 * FixedUpdate turns the stored direction into an acceleration force and then clears it, and Update
 * handles ground detection, animator speed, facing and jumping. Ground contact is rebuilt every
 * physics step: FixedUpdate resets onGround, then OnCollisionStay or the downward ray in Update
 * sets it again through LandedOnGround. Die swaps the live graphic for a stripped copy posed the
 * same way, hands off to Entity, awards points in Classic mode and removes the object after 20
 * seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Animal : MonoBehaviour {

	public enum AnimationState {
		Idle,
		Walking,
		Running,
		Jumping
	};

	[Header("Main Settings")]
	public float mass = 100;
	/// <summary>
	/// Rigidbody mass applied while Engine.Instance is following this animal's Entity; mass is
	/// applied otherwise.
	/// </summary>
	public float controllingMass = 100;

	public float acceleration = 30;

	public float walkSpeed = 2;
	public float runSpeed = 5;
	/// <summary>
	/// Set each frame by the active controller (walkSpeed from the AI, runSpeed from the player)
	/// and fed to the force curve in FixedUpdate; Start seeds it with walkSpeed.
	/// </summary>
	[System.NonSerialized]
	public float moveSpeed;

	private Vector3 accelerationVector;
	[Space(10)]
	public float deathFromCollVelocity = 3;

	[Header("Jump Settings")]
	public bool onGround;

	/// <summary>
	/// After a jump, jumpDelayTimer blocks another one for this many seconds, even if the ground
	/// ray sets onGround again just after takeoff.
	/// </summary>
	private float jumpDelay = 0.1f, jumpDelayTimer;

	[Range(0, 1)]
	public float movementSlowing = 0.05f;

	/// <summary>
	/// Vertical speed at the end of each physics step; LandedOnGround plays the landing poof only
	/// if it was below -3.
	/// </summary>
	private float lastFrameYVelocity = 0;

	public float jumpPower = 5;

	[Header("Variables")]
	public bool dead;
	/// <summary>
	/// Die is ignored until Time.timeSinceLevelLoad passes this value.
	/// </summary>
	public double noDieTime = 0;
	public float fallToDeathVelocity = 10;
	public int points = 20;

	[Header("Animations")]
	public GameObject graphicParent;
	private Animator anim;
	/// <summary>
	/// Multiply horizontal speed to give the animator playback speed in the Walk and Running
	/// states.
	/// </summary>
	public float walkSpeedFactor = 0.1f, runSpeedFactor = 0.1f;
	[System.NonSerialized]
	public Rigidbody rbody;
	[System.NonSerialized]
	public Collider bodyCollider;

	[Header("FX")]
	public ParticleSystem landingPoof;
	public ParticleSystem sharpTurnPoof;
	public GameObject cryVFX;

	/// <summary>
	/// Subtracted from vertical velocity each physics step while airborne, unless Jump is held or
	/// inTornado is set.
	/// </summary>
	public float enhancedGravity = 0.65f;

	[Space(10)]
	public AudioSource audioSource;
	public AudioClip[] sounds;

	private Entity entity;

	/// <summary>
	/// Copy of graphicParent built in Start and kept inactive until Die shows it in place of the
	/// live graphic.
	/// </summary>
	private GameObject ragdollBones;

	private bool _jumping;
	public bool jumping {
		get {
			return _jumping;
		}
	}

	private Vector3 moveDirection = Vector3.zero;
	public bool inTornado;

	public float turningSpeed = 5;

	private Vector3 oldMoveDirection = Vector3.zero;
	private Vector3 bottomOfCollider;
	private Quaternion lastRbodyRotation;
	/// <summary>
	/// RotateTowards slerps from this stored value rather than from transform.rotation.
	/// </summary>
	private Quaternion lastGraphicRotation;

	void Awake() {
		// These objects are only templates: DoFX clones them and activates the clones.
		landingPoof.gameObject.SetActive (false);
		sharpTurnPoof.gameObject.SetActive (false);
		Ent = GetComponent<Entity> ();
	}

	// Use this for initialization
	void Start() {
		moveSpeed = walkSpeed;

		if (graphicParent != null) {
			// The clone keeps its colliders, joints and rigidbodies but loses its Animator, while
			// the live graphic loses child colliders, all joints and all rigidbodies.
			ragdollBones = Instantiate(graphicParent, graphicParent.transform.position, graphicParent.transform.rotation);
			ragdollBones.transform.parent = graphicParent.transform.parent;
			ragdollBones.transform.localScale = graphicParent.transform.localScale;
			Destroy(ragdollBones.GetComponentInChildren<Animator>());
			foreach (Collider child in graphicParent.GetComponentsInChildren<Collider>()) {
				if (child.gameObject != graphicParent)
					Destroy(child);
			}
			foreach (Joint child in graphicParent.GetComponentsInChildren<Joint>()) {
				Destroy(child);
			}
			foreach (Rigidbody child in graphicParent.GetComponentsInChildren<Rigidbody>()) {
				Destroy(child);
			}
			ragdollBones.SetActive(false);
		}

		anim = GetComponentInChildren<Animator>();
		rbody = GetComponent<Rigidbody>();
		entity = GetComponent<Entity>();
		bodyCollider = GetComponentInChildren<Collider>();
	}

	void Update() {
		if (!dead) {
			if (transform.position.y < -30)
				Die();
		}

		if (!dead) {
			// The ray starts at 95% of the half-height above the center and reaches 0.15 past the
			// bottom: with extents.y 0.5 it starts 0.475 above center and ends 0.175 below the
			// bottom. Hits inside this object's own root are ignored.
			RaycastHit[] hits = Physics.RaycastAll(bodyCollider.bounds.center + Vector3.up * (bodyCollider.bounds.extents.y * 0.95f), Vector3.down, bodyCollider.bounds.extents.y * 2 + 0.15f);
			for (int i = 0; i < hits.Length; i++) {
				if (hits[i].transform.root != transform.root) {
					LandedOnGround();
					break;
				}
			}

			bottomOfCollider = bodyCollider.bounds.center + Vector3.down * bodyCollider.bounds.extents.y;

			Vector2 xzVelocity = new Vector2(rbody.velocity.x, rbody.velocity.z);
			anim.SetFloat("xzVelocity", xzVelocity.magnitude);
			anim.SetBool("onGround", onGround);

			AnimatorStateInfo animState = anim.GetCurrentAnimatorStateInfo(0);
			float speedValue = 0;

			// Example: at horizontal speed 3 in Walk with walkSpeedFactor 0.1, speedValue is 0.3,
			// which the 0.5 floor raises to 0.5.
			if (animState.IsName("Walk"))
				speedValue = xzVelocity.magnitude * walkSpeedFactor;
			else if (animState.IsName("Running"))
				speedValue = xzVelocity.magnitude * runSpeedFactor;
			else
				speedValue = 1;
			anim.speed = Mathf.Max(speedValue, 0.5f);

			RotateTowards(facingDirection);

			if (onGround && jumping) {
				//Jump
				if (rbody.velocity.y < jumpPower) {
					if (jumpDelayTimer <= 0) {
						Vector3 jumpVector = rbody.velocity;
						jumpVector.y = jumpPower;
						rbody.velocity = jumpVector;
						onGround = false;
						jumpDelayTimer = jumpDelay;
					}
				}
			}
			if (jumpDelayTimer > 0)
				jumpDelayTimer -= Time.deltaTime;
		}

		if (audioSource.isPlaying) {
			// cryVFX is shown exactly while audioSource is playing.
			if (!cryVFX.gameObject.activeSelf) cryVFX.SetActive(true);
		} else {
			if (cryVFX.gameObject.activeSelf) cryVFX.SetActive(false);
		}
	}

	void FixedUpdate() {
		if (!dead) {
			if (Ent != null && Engine.Instance.IsFollowingEnt(Ent)) {
				//This is controlled by the player
				if (rbody.mass != controllingMass)
					rbody.mass = controllingMass;
			} else {
				if (rbody.mass != mass) {
					rbody.mass = mass;
				}
			}

			// ForceMode.Acceleration ignores mass. In the air the base acceleration is cut to 15%;
			// ValbeMex.SineIn gets that value, a twentieth of it, the current speed and moveSpeed.
			rbody.AddForce(moveDirection * ValbeMex.SineIn((onGround ? 1 : 0.15f) * acceleration, (onGround ? 1 : 0.15f) * acceleration * 0.05f, rbody.velocity.magnitude, moveSpeed), ForceMode.Acceleration);

			Vector3 vel = rbody.velocity;

			if (!onGround && !inTornado) {
				// Holding Jump suppresses the extra gravity, so a held jump rises higher.
				vel.y += (Input.GetButton("Jump") ? 0 : -1) * enhancedGravity;
			}
			
			rbody.velocity = vel;
			
			lastFrameYVelocity = rbody.velocity.y;

			// Both are reset every step, so controllers must call SetMovement each frame, and the
			// ground checks must find the ground again.
			moveDirection = Vector3.zero;

			onGround = false;
		}
	}

	public void SetMovement(Vector3 direction) {
		//Facing Direction
		moveDirection = new Vector3(direction.x, 0, direction.z);

		if (moveDirection != Vector3.zero) {
			// A sharp-turn puff plays on the ground when the new direction is over 100 degrees
			// from the current facing. A zero direction keeps the old facing.
			if (onGround && Mathf.Abs(ValbeMex.GetSignedAngle(facingDirection.normalized, direction.normalized, transform.up)) > 100) {
				DoFX(sharpTurnPoof);
			}
			facingDirection = moveDirection;
		}
	}

	Vector3 facingDirection;

	public void SetJumping(bool jumping) {
		_jumping = jumping;
	}

	private Entity Ent;

	#region Life and death things
	
	public void Die() {
		if (dead)
			return;

		// Deaths are ignored during the noDieTime grace period.
		if (noDieTime > Time.timeSinceLevelLoad)
			return;
		dead = true;

		PlaySound(false);

		anim.enabled = false;

		if (ragdollBones != null) {
			var skinned = GetComponentInChildren<SkinnedMeshRenderer>();

			ragdollBones.SetActive(true);
			graphicParent.SetActive(false);

			// Poses the ragdoll like the live graphic and gives its non-kinematic bodies the root
			// body's velocity.
			CopyTransformsRecurse(graphicParent.transform, ragdollBones.transform, rbody.velocity);
		}

		// Every child rigidbody, but not the root's, is made non-kinematic, set to detect
		// collisions and woken.
		foreach (var child in GetComponentsInChildren<Rigidbody>()) {
			if (child.gameObject != gameObject) {
				child.detectCollisions = true;
				child.isKinematic = true;
				child.isKinematic = false;
				child.WakeUp();
			}
		}
		foreach (var child in GetComponentsInChildren<SkinnedMeshRenderer>()) {
			child.updateWhenOffscreen = true;
		}

		if (transform.FindChild("Icon") != null)
			transform.FindChild("Icon").gameObject.SetActive(false);
		
		Entity ent = GetComponent<Entity>();
		// With an Entity, the root rigidbody, collider and KeepVelocity go, so only the ragdoll
		// bodies stay simulated.
		if (ent != null) {
			ent.Die();
			if (rbody != null)
				Destroy(rbody);

			if (bodyCollider != null)
				Destroy(bodyCollider);

			Destroy(GetComponent<KeepVelocity>());

			// A creature without a graphicParent has no ragdoll copy, so there is nothing to strip.
			Collider[] ragdollColliders = ragdollBones != null ? ragdollBones.GetComponents<Collider>() : new Collider[0];
			for (int j = 0; j < ragdollColliders.Length; j++) {
				Destroy(ragdollColliders[j]);
			}
		}
		
		if (Maximum_GameManager.Instance.CurrentMode == SelectedMode.Classic) {
			GameSettings.Instance.UpdateScore(points);

			GameObject scoreTag = Instantiate(Resources.Load("ScoreTag") as GameObject);
			scoreTag.GetComponent<ObjectLabel>().Target = transform;
			scoreTag.GetComponent<GUIText>().text = "+" + points.ToString();
		}

		Destroy(gameObject, 20);
		// Destroying this component at once stops Update and FixedUpdate. The object itself lasts
		// 20 more seconds.
		Destroy(this);
	}

	#endregion

	public void RotateTowards(Vector3 dir) {
		// LookRotation of the negated direction points the object's -Z axis along dir.
		dir = -dir;

		Quaternion current = lastGraphicRotation;

		if (dir == Vector3.zero)
			return;
		var targetDir = Quaternion.LookRotation(dir);
		// Each frame covers turningSpeed·deltaTime of the remaining turn, e.g. 5 × 0.02 = 10%;
		// pitch and roll are then zeroed so only yaw changes.
		current = Quaternion.Slerp(current, targetDir, turningSpeed * Time.deltaTime);

		Vector3 eulers = current.eulerAngles;
		eulers.z = 0;
		eulers.x = 0;
		current = Quaternion.Euler(eulers);
		transform.rotation = current;
		lastGraphicRotation = current;
	}

	void OnCollisionStay(Collision collision) {
		if (!this.enabled)
			return;
		if (dead)
			return;
		// Contacts with this object's own hierarchy are ignored.
		if (transform.root == collision.gameObject.transform.root)
			return;

		if (!onGround) {

			for (int i = 0; i < collision.contacts.Length; i++) {
				Vector3 collisionPointVector = collision.contacts[i].point - bottomOfCollider;
				// A contact counts as ground if it lies less than a quarter of the half-height
				// above the bottom, e.g. below 0.125 when extents.y is 0.5.
				if (collisionPointVector.y < bodyCollider.bounds.extents.y * 0.25f) {
					LandedOnGround();
					break;
				}
			}
		}

		if (collision.rigidbody != null) {
			if (collision.relativeVelocity.magnitude > 1) {
				if (collision.rigidbody.velocity.magnitude > 2)
					PlaySound(false);
			}
		}

		if (collision.rigidbody != null) {
			if (collision.rigidbody.velocity.magnitude > deathFromCollVelocity) {
				if (collision.rigidbody.mass > mass * 0.5f || collision.rigidbody.velocity.magnitude > deathFromCollVelocity * 3) {
					// With threshold 3 and mass 100, the other body must move faster than 3; it
					// must also weigh over 50 or move faster than 9; and it must move faster than
					// 6, or this body must be non-kinematic with relative speed over 1.5. A 60 kg
					// body at 4 with relative speed 2 kills; a 20 kg body at 8 does not.
					if (collision.rigidbody.velocity.magnitude > deathFromCollVelocity * 2 || (!rbody.isKinematic && collision.relativeVelocity.magnitude > deathFromCollVelocity / 2))
						Die();
				}
			}
		}
	}

	private void LandedOnGround() {
		if (!onGround) {
			// Runs only on the transition to grounded, so the landing puff plays once per landing.
			if (lastFrameYVelocity < -3) {
				DoFX(landingPoof);
			}
			onGround = true;
		}
	}

	private void DoFX(ParticleSystem effect) {
		ParticleSystem effectInstance = Instantiate(effect.gameObject, effect.transform.position, effect.transform.rotation).GetComponent<ParticleSystem>();
		effectInstance.gameObject.SetActive(true);
		// The cleanup coroutine runs on Engine.Instance, so it keeps going after Die destroys this
		// component.
		if (!effect.loop) Engine.Instance.StartCoroutine(ParticleDeathChecker(effectInstance));
	}

	IEnumerator ParticleDeathChecker(ParticleSystem effect) {
		while(effect.isPlaying) {
			yield return null;
		}
		Destroy(effect.gameObject);
	}

	#region Sounds and Animations
	
	public void PlaySound(bool canInterrupt) {
		// Starts a random clip at pitch 0.95–1.05 when nothing is playing, or when canInterrupt is
		// set and the current clip has played over 0.4 seconds.
		if (!audioSource.isPlaying || (canInterrupt && audioSource.time > 0.4f)) {
			if (sounds.Length > 0) {
				audioSource.clip = sounds[Random.Range(0, sounds.Length)];
				audioSource.pitch = UnityEngine.Random.Range(0.95f, 1.05f);
				audioSource.Play();
			}
		}
	}

	private void CopyTransformsRecurse(Transform src, Transform dst, Vector3 velocity) {
		var dstRigid = dst.GetComponent<Rigidbody>();
		if (dstRigid != null && dstRigid.isKinematic == false) {
			dstRigid.velocity = velocity;
			dstRigid.useGravity = true;
		}

		dst.position = src.position;
		dst.rotation = src.rotation;

		// Children are matched by name under src; a child of dst with no match is skipped with its
		// whole subtree.
		foreach (Transform child in dst) {
			Transform dstChild = child;
			Transform srcChild = src.Find(dstChild.name);
			if (srcChild)
				CopyTransformsRecurse(srcChild, dstChild, velocity);
		}
	}
	#endregion
}
