/*
 * Drives a player-steered walking mech that carries a water gun. LateUpdate reads the fire input:
 * it loops a sound, switches particle emission on and off, and spawns timed projectile cubes.
 * FixedUpdate reads the movement axes to turn the body and push the Rigidbody toward a target
 * velocity. It also picks animation states and the movement sound, then aims the neck and upper
 * body at a point ahead of whichever camera is active. The update methods rely on the references
 * that Start caches, and the entity's OnExit event resets animation, velocity and sound.
 */
using UnityEngine;
public class Robosaur : MonoBehaviour
{
    private float neckRotationSpeed = 4f;
    private float bodyRotationSpeed = 2f;
    public Transform upperBody;
    public Transform neck;
    public Vector3 upperBodyOffset;
    public float maxVelocityChange = 20.0f;
    public float MoveForce = 200.0f;
    public AudioClip MovementClip;
    private Rigidbody body;
    private Animator anim;
    private Entity Ent;
    private AudioSource MovementAudioSource;
    public float AnimationBaseSpeed = 5f;
    public float forwardMovementSpeed = 6.0f;
    public float backwardMovementSpeed = 5.0f;
    public float turningSpeed = 2.0f;
    private float distanceToGround;
    public GameObject BodyToRotate;
    public GameObject HeadToRotate;
    public AudioSource FlameLoop;
    public CapsuleCollider Collider;
    public Vector3 lookPoint;
    private bool isJumping;
    private Transform cam;
    public GameObject waterGunRotator;
    public ParticleSystem[] waterCFX;
    public GameObject waterCube;
    public float waterCubeDelay = 0.25f;
    private float waterCubeTime;
    private void Awake()
    {
        // Emission starts off, so the water effects show only while fire is held; LateUpdate
        // switches them back on.
        for (int i = 0; i < waterCFX.Length; i++)
        {
            var emis = waterCFX[i].emission;
            emis.enabled = false;
        }
    }
    // Use this for initialization
    void Start()
    {
        body = GetComponent<Rigidbody>();
        anim = GetComponentInChildren<Animator>();
        Ent = GetComponent<Entity>();
        // Subscribing here lets the entity reset the animation, the velocity and the movement loop
        // when it is exited.
        Ent.OnExit += OnExit;
        MovementAudioSource = UISounds.CreateAudioSource(transform, MovementClip, true);
        distanceToGround = Collider.height / 2;
    }
    bool IsGrounded()
    {
        // Counts as grounded when any collider lies within 5 units straight below the transform's
        // pivot.
        return Physics.Raycast(transform.position, -Vector3.up, 5);
    }
    void OnExit()
    {
        anim.Play("Idle");
        body.velocity = Vector3.zero;
        MovementAudioSource.Stop();
    }
    public void LateUpdate()
    {
        // Either the keyboard button or a gamepad axis above 0.1 counts as firing.
        if (Input.GetButton("Firegun") || Input.GetAxis("Firegun Gamepad") > 0.1f)
        {
            if (!FlameLoop.isPlaying)
                FlameLoop.Play();
            for (int i = 0; i < waterCFX.Length; i++)
            {
                if (waterCFX[i].emission.enabled != true)
                {
                    var emis = waterCFX[i].emission;
                    emis.enabled = true;
                }
            }
            // waterCubeTime holds the earliest time of the next shot. For example, a shot at 10.0
            // with a 0.25 delay sets it to 10.25, giving at most four cubes a second.
            if (waterCubeTime < Time.timeSinceLevelLoad)
            {
                waterCubeTime = Time.timeSinceLevelLoad + waterCubeDelay;
                GameObject water = Instantiate(waterCube, waterGunRotator.transform.position, transform.rotation);
                water.SetActive(true);
                Collider c = water.GetComponent<Collider>();
                // The new cube ignores every collider under the mech's root, so it is not blocked
                // by its own shooter.
                foreach (var col in transform.root.GetComponentsInChildren<Collider>())
                {
                    Physics.IgnoreCollision(c, col);
                }
                // Adds an instant velocity of 20 units per second, and the cube is destroyed one
                // second after it spawns.
                water.GetComponent<Rigidbody>().AddForce(waterCube.transform.forward * 20f, ForceMode.VelocityChange);
                Destroy(water, 1);
                // FromEntity records the root Entity as the source of this projectile.
                var FromEnt = water.AddComponent<FromEntity>();
                FromEnt.Entity = transform.root.GetComponent<Entity>();
            }
        }
        else
        {
            if (FlameLoop.isPlaying)
                FlameLoop.Stop();
            for (int i = 0; i < waterCFX.Length; i++)
            {
                if (waterCFX[i].emission.enabled == true)
                {
                    var emis = waterCFX[i].emission;
                    emis.enabled = false;
                }
            }
        }
    }
    public void FixedUpdate()
    {
        // Turning rotates the transform directly, by the axis times turningSpeed degrees each
        // physics step; a full right input with the default gives 2 degrees.
        float rotation = Input.GetAxis("Horizontal") * turningSpeed;
        body.transform.Rotate(0, rotation, 0);
        // Local forward is scaled by the Vertical axis and then by the forward or backward speed.
        // For example, Vertical -0.5 gives 0.5 × 5 = 2.5 units per second backward, in world
        // space.
        Vector3 targetVelocity = new Vector3(0, 0, Input.GetAxis("Vertical"));
        targetVelocity = transform.TransformDirection(targetVelocity);
        if (Input.GetAxis("Vertical") > 0)
        {
            targetVelocity *= forwardMovementSpeed;
        }
        if (Input.GetAxis("Vertical") < 0)
        {
            targetVelocity *= backwardMovementSpeed;
        }
        bool grounded = IsGrounded();
        float dir = Input.GetAxis("Vertical");
        if (anim)
        {
            // Speed resets to 1 each step, and only the Move state follows the real speed: 3 units
            // per second over a base of 5 plays at 0.6.
            anim.speed = 1;
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("Move"))
            {
                anim.speed = (body.velocity.magnitude / AnimationBaseSpeed);
            }
            if (!isJumping)
            {
                // A state is played only when it is not already current and no transition is
                // running, so it is not restarted every step. Move also needs ground contact, and
                // turning while standing or reversing plays Move too.
                if (dir == 0 && (!anim.GetCurrentAnimatorStateInfo(0).IsName("Idle")) && !anim.IsInTransition(0))
                {
                    anim.Play("Idle");
                }
                else if (dir < 0 && (!anim.GetCurrentAnimatorStateInfo(0).IsName("Move")) && !anim.IsInTransition(0) && grounded)
                {
                    anim.Play("Move");
                }
                else if (dir > 0 && (!anim.GetCurrentAnimatorStateInfo(0).IsName("Move")) && !anim.IsInTransition(0) && grounded)
                {
                    anim.Play("Move");
                }
                else if (rotation != 0 && dir <= 0 && (!anim.GetCurrentAnimatorStateInfo(0).IsName("Move")) && !anim.IsInTransition(0) && grounded)
                {
                    anim.Play("Move");
                }
            }
            // isJumping latches on the press and clears only on release, so holding Jump plays
            // Takeoff once.
            if (Input.GetButton("Jump") && !isJumping)
            {
                isJumping = true;
                anim.Play("Takeoff");
            }
            else if (!Input.GetButton("Jump"))
            {
                isJumping = false;
            }
            if (MovementAudioSource != null)
            {
                // The movement loop plays while moving on the ground and stops when input ends or
                // a jump starts. When airborne without a jump, it keeps its current state.
                if (!isJumping && dir != 0 && !MovementAudioSource.isPlaying && grounded)
                {
                    MovementAudioSource.Play();
                }
                else if (dir == 0 || isJumping)
                {
                    if (MovementAudioSource.isPlaying)
                        MovementAudioSource.Stop();
                }
            }
        }
        // Apply a force that attempts to reach our target velocity
        Vector3 velocity = body.velocity;
        // Each horizontal axis is clamped to maxVelocityChange, and y is zeroed so gravity keeps
        // control of vertical motion. For example, a target z of 6 against a current z of -20
        // needs 26, which is clamped to 20.
        Vector3 velocityChange = (targetVelocity - velocity);
        velocityChange.x = Mathf.Clamp(velocityChange.x, -maxVelocityChange, maxVelocityChange);
        velocityChange.z = Mathf.Clamp(velocityChange.z, -maxVelocityChange, maxVelocityChange);
        velocityChange.y = 0;
        body.AddForce(velocityChange, ForceMode.VelocityChange);
        if (cam == null)
            cam = Camera.main.transform;
        Vector3 fwd = cam.TransformDirection(Vector3.forward);
        // The look point is 50 units ahead of the first-person camera when it is active, otherwise
        // ahead of the RTS camera, and is then raised 5 units.
        if (FirstPersonCamera.Instance != null && FirstPersonCamera.Instance.isActiveAndEnabled)
        {
            lookPoint = FirstPersonCamera.Instance.transform.position + FirstPersonCamera.Instance.transform.forward * 50;
        }
        else
        {
            lookPoint = RtsCamera.Instance.transform.position + RtsCamera.Instance.transform.forward * 50;
        }
        float y = lookPoint.y + 5f;
        lookPoint = new Vector3(lookPoint.x, y, lookPoint.z);
        // Neck and upper body share one target rotation, taken from the upper body's position plus
        // the Euler offset. The neck slerps at 4 × deltaTime and the body at 2 × deltaTime, so the
        // neck leads.
        Quaternion q = Quaternion.LookRotation(lookPoint - upperBody.position);
        q *= Quaternion.Euler(upperBodyOffset);
        neck.rotation = Quaternion.Slerp(neck.rotation, q, Time.deltaTime * neckRotationSpeed);
        upperBody.rotation = Quaternion.Slerp(upperBody.rotation, q, Time.deltaTime * bodyRotationSpeed);
    }
}
