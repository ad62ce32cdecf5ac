/*
 * Flies a player-controlled saucer through its Rigidbody. Update turns input into a smoothed
 * pitch, roll and turning yaw, while FixedUpdate pushes the body along camera-relative axes and
 * either lifts it or damps its vertical speed. FixedUpdate also switches a beam (particles, aura
 * area and looping sound) on while Jump is held. Start builds the audio sources and subscribes to
 * the entity's death and exit events. OnDeath drops the saucer under gravity and turns the beam
 * off.
 */
using UnityEngine;

public class UFO : MonoBehaviour
{
    Rigidbody body;
    float currentHeight = 11f; // Current height
    public float speed = 20.0f; // Default speed
    public GameObject UFOEffect;
    public GameObject UFOBase;
    public AuraArea AuraArea;
    public float liftSpeed = 15.0f;
    public float powerBoost = 40.0f;
    public float smooth = 2.0F;
    public float ZtiltAngle = 30.0F;
    public float steeringAngle = 50F;
    public float thrustAngle = 20.0F;
    private bool grounded = false;
    private Vector3 moveDirection = Vector3.zero;
    private Quaternion currentRotation;
    private Quaternion targetRotation;
    /// <summary>
    /// Force applied each fixed step. It is zero until the first FixedUpdate has run, so that step
    /// adds no movement force.
    /// </summary>
    private float totalSpeed;
    internal Transform Holding;
    private double AllowThrow;
    private double AllowGrab;
    public GameObject LastSelected;
    public HighlightingSystem.Highlighter LastHigh;
    public Entity LastEntity;
    public AudioClip FireSoundClip;
    public AudioClip ReleaseSoundClip;
    public AudioClip BeamClip;
    AudioSource BeamAudioSource;
    AudioSource FireAudioSource;
    AudioSource ReleaseAudioSource;

    Vector3 origPos;
    float lerp = 0f;

    public AudioClip LetsRockClip;
    AudioSource LetsRockAudioSource;

    private bool BeamOn;

    void Start()
    {
        body = GetComponent<Rigidbody>();
        body.isKinematic = false;
        
        FireAudioSource = UISounds.CreateAudioSource(transform, FireSoundClip, false);
        ReleaseAudioSource = UISounds.CreateAudioSource(transform, ReleaseSoundClip, false);
        BeamAudioSource = UISounds.CreateAudioSource(transform, BeamClip, true);

        Entity ent = GetComponent<Entity>();
        if (ent != null)
        {
            ent.OnDeath += new Entity.OnDeathDelegate(OnDeath);
            ent.OnExit += new Entity.OnExitDelegate(OnExit);
        }

        AuraArea.enabled = false;

        LetsRockAudioSource = UISounds.CreateAudioSource(transform, LetsRockClip, false);
        LetsRockAudioSource.volume = 0.5f;
        BeamAudioSource.volume = 0.5f;

        LetsRockAudioSource.rolloffMode = AudioRolloffMode.Linear;
        BeamAudioSource.rolloffMode = AudioRolloffMode.Linear;

        // Plays the intro clip one second after start through Unity's name-based Invoke, so
        // LetsRock must keep this exact name.
        Invoke("LetsRock", 1);
    }

    void LetsRock()
    {
        if (LetsRockAudioSource != null)
        {
            LetsRockAudioSource.Play();
        }
    }

    void OnExit()
    {
        BeamAudioSource.Stop();
    }

    void OnDeath()
    {
        body.useGravity = true;
        // Stops the child animation so the falling saucer no longer bobs or spins on its own.
        GetComponentInChildren<Animation>().enabled = false;
        BeamOn = false;
        UFOEffect.SetActive(false);
        AuraArea.enabled = false;
    }

    void Update()
    {
        currentRotation = transform.rotation;

        // Vertical pitches by up to thrustAngle. Horizontal yaws by up to steeringAngle and rolls
        // the opposite way by up to ZtiltAngle.
        targetRotation = Quaternion.Euler(
        Input.GetAxis("Vertical") * thrustAngle,
        Input.GetAxis("Horizontal") * steeringAngle,
        Input.GetAxis("Horizontal") * -ZtiltAngle
        );

        // Pitch and roll are absolute targets, but yaw is added to the current heading. For
        // example, at heading 90 with Horizontal 1 and steeringAngle 50, the target is 140, so
        // holding the stick keeps turning.
        currentRotation =
        Quaternion.Euler(targetRotation.eulerAngles.x,
            currentRotation.eulerAngles.y + targetRotation.eulerAngles.y,
            targetRotation.eulerAngles.z);

        // Each frame covers only Time.deltaTime * smooth of the gap; at 60 fps with smooth 2 that
        // is about 3.3%.
        body.MoveRotation(Quaternion.Slerp(transform.rotation, currentRotation, Time.deltaTime * smooth));
    }

    void FixedUpdate()
    {
        moveDirection = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
        // Converts input into world space with the RTS camera, so forward means away from the
        // camera.
        moveDirection = RtsCamera.Instance.transform.TransformDirection(moveDirection);

        // Uses the previous step's totalSpeed and then sets it to speed.
        body.AddForce(moveDirection * totalSpeed, ForceMode.VelocityChange);
        totalSpeed = speed;

        // In gamepad mode, lift is accelerate minus reverse. Otherwise the UFOHeight axis replaces
        // it.
        float up = Input.GetAxis("Gamepad Accelerate") - Input.GetAxis("Gamepad Reverse");
        if (!Engine.Instance.GamepadMode)
        {
            up = Input.GetAxis("UFOHeight");
        }
        
        if (up != 0) {
			body.AddForce(new Vector3(0, liftSpeed * up, 0), ForceMode.VelocityChange);
        } else if (up == 0)
        {
            // With no lift input, vertical velocity moves 10% of the way toward zero each fixed
            // step, so the saucer settles into a hover.
            body.velocity = Vector3.Lerp(body.velocity, new Vector3(body.velocity.x, 0, body.velocity.z), 0.1f);
        }

        // The beam changes state only when Jump is pressed or released, so particles and the aura
        // are started or stopped once, not every step.
        if (Input.GetButton("Jump"))
        {
            if(!BeamOn)
            {
                BeamOn = true;
                UFOEffect.GetComponent<ParticleSystem>().Play(true);
                AuraArea.enabled = true;
            }
        } else
        {
            if (BeamOn)
            {
                BeamOn = false;
                UFOEffect.GetComponent<ParticleSystem>().Stop(true);
                AuraArea.enabled = false;
                // Turning the beam off also forgets every object the aura was affecting.
                AuraArea.AffectedObjects.Clear();
            }
        }

        // The looping sound follows BeamOn, so OnDeath clearing BeamOn also stops the sound on the
        // next step.
        if (BeamAudioSource != null)
        {
            if (BeamOn && !BeamAudioSource.isPlaying)
            {
                BeamAudioSource.Play();
            } else if (!BeamOn && BeamAudioSource.isPlaying)
            {
                BeamAudioSource.Stop();
            }
        }
    }
}
