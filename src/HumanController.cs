/*
 * Lets the player drive a person directly with rigidbody physics in place of its
 * CharacterController and Walker. Awake copies the child's capsule into a slightly smaller root
 * collider, registers an Entity so the human can be clicked, and then disables the component.
 * OnEnable swaps in a fresh Rigidbody, and OnDisable restores the controller and walker and
 * destroys that body. Update handles shooting or smacking and jumping, while FixedUpdate turns
 * camera-relative input into velocity and adds extra gravity in the air. onGround is shared: the
 * downward raycast in Update and foot contacts in OnCollisionStay set it, jumping and movement
 * read it, and FixedUpdate clears it at the end of each step.
 */
using UnityEngine;

public class HumanController : MonoBehaviour
{
	Rigidbody rbody;
	CapsuleCollider bodyCollider;
	Animator _anim;

	Walker walker;
	internal CharacterController controller;
	Person person;
	Entity entity;
	InCar inCar;
	InBuilding inBuilding;

	Vector3 moveDirection = Vector3.zero;
	public bool onGround;
	float jumpDelay = 0.1f;
	float jumpDelayTimer;
	float smackTimer;

	[Header("Settings")]
	public float mass = 5.5f;
	[Range(0f, 1f)]
	public float movementSlowing = 0.1f;
	public float jumpPower = 5f;
	public float fallToDeathVelocity = 10f;

	[Header("Smacking")]
	public float smackPower = 5f;
	float smackRadius = 0.5f;
	public float smackDelay = 0.35f;

	[Header("Tweakers")]
	float moveSpeedFactor = 0.12f;
	float enhancedGravity = 0.4f;
	float jumpHeldGravity = 0.05f;

	void Awake ()
	{
		walker = GetComponent<Walker>();
		controller = GetComponent<CharacterController> ();
		person = GetComponent<Person> ();
		_anim = GetComponentInChildren<Animator> ();
		inCar = GetComponent<InCar> ();
		inBuilding = GetComponent<InBuilding>();
		// The actual collider is on a child.
		CapsuleCollider childCollider = GetComponentInChildren<PersonCollider> ().GetComponent<CapsuleCollider>();

		// Setup collider from original one on child.
		bodyCollider = gameObject.AddComponent<CapsuleCollider> ();
		// Scaling radius and height by 0.99 leaves the root capsule just inside the child capsule
		// it copies.
		bodyCollider.radius = childCollider.radius * 0.99f;
		bodyCollider.center = childCollider.center;
		bodyCollider.height = childCollider.height * 0.99f;
		bodyCollider.direction = childCollider.direction;

		// Add entity to make it clickable by player.
		Entity.runAwake = false;
		entity = gameObject.AddComponent<Entity> ();
		Entity.runAwake = true;
		entity.InstructionType = InstructionType.HumanNormal;
		entity.MinimapIcon = gameObject.GetComponentInChildren<MinimapIconUp> ().gameObject;
		entity.HasCrosshair = false;
		entity.Name = "Human";
		entity.HighlightedObject = _anim.gameObject;
		entity.OnlyHighlightOnHover = true;
		entity.NoFollowBehind = true;
		entity.DontExplodeOnExit = true;
		entity.EnableOnFollow = this;
		entity.health = 10f;
		entity.healthReductionRate = 0.01f;
		entity.maxHealth = entity.health;
		entity.Awake ();

		// Starting disabled means OnEnable, and with it the rigidbody and input handling, only
		// runs once something enables the component again.
		enabled = false;
	}

	/// <summary>
	/// A new body is created on every enable; frozen rotation keeps the capsule upright while
	/// forces push it around.
	/// </summary>
	void AddRigidBody ()
	{
		rbody = gameObject.AddComponent<Rigidbody> ();
		rbody.freezeRotation = true;
		rbody.constraints = RigidbodyConstraints.FreezeRotation;
		rbody.interpolation = RigidbodyInterpolation.Interpolate;
		rbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
		rbody.mass = mass;
		rbody.isKinematic = false;
		rbody.detectCollisions = true;
	}

	void OnEnable ()
	{
		// The CharacterController and Walker are switched off before the Rigidbody exists, so the
		// two movement systems never drive the person at once.
		controller.enabled = false;
		walker.enabled = false;
		AddRigidBody ();
		bodyCollider.enabled = true;
		person.beingControlled = true;
	}

	void OnDisable ()
	{
		controller.enabled = true;
		walker.enabled = true;
		bodyCollider.enabled = false;
		person.beingControlled = false;
		// rbody only exists while the component is enabled, and Update and FixedUpdate depend on
		// it.
		Destroy (rbody);
	}

	void Start ()
	{
	}
	
	void Update ()
	{
		if (person.GunType != WalkerGunType.NONE)
		{
			// While the axis is held past 0.6, ShootDirected is called every frame, aiming at a
			// point 30 units ahead of the model's facing.
			if (Input.GetAxis("Gamepad Accelerate") > 0.6f)
			{
				person.ShootDirected(transform.position + _anim.transform.forward * 30f);
			}
			
		}
		else
		{
			// The cooldown only counts down on frames without a smack, so holding the axis repeats
			// the smack every smackDelay. Example: a timer at -0.01 gets 0.35 added, giving 0.34
			// before the next smack.
			if (Input.GetAxis("Gamepad Accelerate") > 0.6f && smackTimer <= 0f)
			{
				// The sphere is centred one radius ahead of the model, so its back edge reaches
				// the person's own position.
				Vector3 position = transform.position + _anim.transform.forward * smackRadius;
				Collider[] colliders = Physics.OverlapSphere(position, smackRadius);
				for (int i = 0; i < colliders.Length; i ++)
				{
					Rigidbody body = colliders[i].GetComponentInParent<Rigidbody>();
					if (body != null && body != rbody)
					{
						// Every other rigidbody in reach gets an impulse away from the sphere
						// centre, with no extra upward lift.
						body.AddExplosionForce(smackPower, position, smackRadius, 0f, ForceMode.Impulse);
					}
				}
				smackTimer += smackDelay;
			}
			else if (smackTimer > 0f)
				smackTimer -= Time.deltaTime;
		}

			RaycastHit hit;
			// The ray starts 1.5 half-heights above the transform and reaches 2 half-heights plus
			// 0.25 down. Only a hit on another rigidbody sets onGround here; contacts with
			// anything else have to go through OnCollisionStay.
			if (Physics.Raycast(transform.position + Vector3.up * bodyCollider.bounds.extents.y * 1.5f, Vector3.down, out hit, bodyCollider.bounds.extents.y * 2f + 0.25f))
			{
				if (hit.collider.attachedRigidbody != null && hit.collider.attachedRigidbody != rbody)				
					onGround = true;
			}

        if (onGround && Input.GetButton ("Jump") && jumpDelayTimer <= 0)
        {
            // Upward velocity is only raised to jumpPower and is never lowered.
            if (rbody.velocity.y < jumpPower)
            {
                Vector3 velocity = rbody.velocity;
                velocity.y = jumpPower;
                rbody.velocity = velocity;
                onGround = false;
                // The delay stops the ground test from allowing a second jump in the frames
                // straight after take-off.
                jumpDelayTimer = jumpDelay;
            }
        }

        if (jumpDelayTimer > 0)
        {
            jumpDelayTimer -= Time.deltaTime;
        }
    }

	void FixedUpdate ()
	{
		// The mass is resynced each step so edits to the mass field reach the body.
		if (rbody.mass != mass)
		{
			rbody.mass = mass;
		}

		Vector3 moveResult = rbody.velocity;

		// CalculateMoveDirection relative to the camera's transform.
		moveDirection = new Vector3 (Input.GetAxis ("Horizontal"), 0f, Input.GetAxis ("Vertical"));
		// Input is rotated by the camera's yaw, so "Vertical" pushes along the camera's horizontal
		// forward.
		moveDirection = Quaternion.AngleAxis (RtsCamera.Instance.transform.rotation.eulerAngles.y, Vector3.up) * moveDirection;
		// Multiplier from 0 - 1 from input x, z control vector.
		float moveScale = Mathf.Lerp (0f, walker.runSpeed, moveDirection.normalized.magnitude);
		person.RotateTowards (moveDirection);
		// Example: with runSpeed 4 and full input, this adds 4 * 0.12 = 0.48 per step on the
		// ground and 0.096 in the air.
		Vector3 moveForce = moveDirection * moveScale * moveSpeedFactor * (onGround ? 1f : 0.2f);

		if (moveForce.magnitude > 1e-05f)
		{
			moveResult += moveForce;
		}

		// Each step keeps 90% of the horizontal velocity with the default slowing of 0.1. With
		// 0.48 added per step, speed settles where v = 0.9 * (v + 0.48), which is 4.32.
		moveResult.x += (0f - moveResult.x) * movementSlowing;
		moveResult.z += (0f - moveResult.z) * movementSlowing;

		if (!onGround)
		{
			// The extra downward pull stacks on the Rigidbody's own gravity; holding Jump cuts it
			// from 0.4 to 0.05 per step, which gives a longer jump.
			moveResult.y += (Input.GetButton ("Jump") == true) ? -jumpHeldGravity : -enhancedGravity;
		}

		rbody.velocity = moveResult;

		// The animator gets the sum of the absolute x and z speeds, not the true horizontal
		// magnitude.
		float velocityXZ = Mathf.Abs (rbody.velocity.x) + Mathf.Abs (rbody.velocity.z);
		_anim.SetFloat ("Speed_f", velocityXZ);

		// Simulate death
		if (person.dead)
		{
			entity.Die ();
		}

		// Clearing onGround here means the raycast or a foot contact has to confirm the ground
		// again before the next step.
		onGround = false;
	}

	void OnCollisionEnter (Collision collision)
	{
		// A negative fallToDeathVelocity turns fall deaths off. With the default 10, a hit with a
		// vertical relative speed of 12 kills.
		if (fallToDeathVelocity >= 0f)
		{
			if (Mathf.Abs (collision.relativeVelocity.y) > fallToDeathVelocity)
			{
				person.Die ();
			}
		}
		// Collisions on the rigidbody root are passed on to the person's trigger handler.
		person.OnTriggerEnter (collision.collider);
	}

	void OnCollisionStay (Collision collision)
	{
		// A contact counts as ground when it is less than a quarter of the height above the
		// capsule bottom and within 0.3 radius sideways. Example: height 2 and radius 0.5 allow
		// 0.5 up and 0.15 across.
		if (!onGround)
		{
			Vector3 worldBottom = bodyCollider.bounds.center + Vector3.down * bodyCollider.bounds.extents.y;
			for (int i = 0; i < collision.contacts.Length; i ++)
			{
				Vector3 difference = collision.contacts[i].point - worldBottom;
				if (difference.y < bodyCollider.height * 0.25f)
				{
					Vector2 differenceXZ = new Vector2 (difference.x, difference.z);
					if (differenceXZ.magnitude < bodyCollider.radius * 0.3f)
					{
						onGround = true;
						break;
					}
				}
			}
		}
	}
}
