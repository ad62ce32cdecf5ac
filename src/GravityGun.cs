/*
 * Lets the player pick up and throw physics objects and people with a beam aimed from the main
 * camera. FixedUpdate does all the work. Each tick it raycasts up to 1000 units and draws the
 * laser from GunPipe to the held object or the look point. It then either selects and grabs a
 * target, or drags the held one and throws it. Selection state (LastSelected, LastHigh,
 * LastEntity) is kept between ticks, so the highlight and Entity.Grabbed only change when the
 * aimed-at object changes. Two Time.timeSinceLevelLoad stamps share one fire button: AllowThrow
 * stops a grab press from throwing at once, and AllowGrab stops a throw from regrabbing.
 */
using UnityEngine;
using DestroyIt;
using UnityEngine.SceneManagement;
using HighlightingSystem;

public class GravityGun : MonoBehaviour
{
    private RobotEntity Robot;

    /// <summary>
    /// Object currently held; while it is set it sits under GunPipe and FixedUpdate moves it
    /// instead of looking for targets.
    /// </summary>
    internal Transform Holding;

    public Transform GunPipe;

    private float OldMass;

    /// <summary>
    /// Level time before which a held object can't be thrown; each grab sets it 0.25 s ahead.
    /// </summary>
    private double AllowThrow;

    /// <summary>
    /// Level time before which nothing can be grabbed; each throw sets it 1 s ahead. It starts at
    /// zero, so grabbing is allowed right away.
    /// </summary>
    private double AllowGrab;

    public LineRenderer LaserLine;

    public Transform ObjectHoldPosition;

    public AudioClip FireSoundClip;

    public AudioClip ReleaseSoundClip;

    private AudioSource FireAudioSource;

    private AudioSource ReleaseAudioSource;

    /// <summary>
    /// Object under the crosshair and lit green; it is compared by reference each tick to detect a
    /// new target.
    /// </summary>
    public GameObject LastSelected;

    public Highlighter LastHigh;

    /// <summary>
    /// Highlighter of the held object; while it is set it is re-lit red each tick in place of the
    /// green selection highlight.
    /// </summary>
    public Highlighter LastHoldingHigh;

    /// <summary>
    /// Entity of the selection, if it has one; its Grabbed flag is true only while it is the
    /// selection.
    /// </summary>
    public Entity LastEntity;

    /// <summary>
    /// Local position under GunPipe that the held object is pulled toward, worked out from its
    /// renderer size when it is selected.
    /// </summary>
    public Vector3 Offset;

    /// <summary>
    /// World point the camera aims at: the raycast hit, or 1000 units along the view ray when
    /// nothing is hit.
    /// </summary>
    public Vector3 LookPosition;

    private void Start()
    {
        // The robot's collider is later set to ignore the colliders of thrown objects.
        this.Robot = base.GetComponentInParent<RobotEntity>();
        this.LaserLine.enabled = false;
        this.FireAudioSource = UISounds.CreateAudioSource(base.transform, this.FireSoundClip, false);
        this.ReleaseAudioSource = UISounds.CreateAudioSource(base.transform, this.ReleaseSoundClip, false);
    }

    private void Update()
    {
    }

    private void OnEnable()
    {
        this.LaserLine.enabled = true;
    }

    private void OnDisable()
    {
        this.LaserLine.enabled = false;
    }

    public void FixedUpdate()
    {
        // Highlights are re-applied every tick, and the held object's red takes precedence over
        // the selection's green.
        if (this.LastHoldingHigh != null)
        {
            this.LastHoldingHigh.On(Color.red);
        }
        else if (this.LastHigh != null)
        {
            this.LastHigh.On(Color.green);
        }
        RaycastHit raycastHit;
        bool hitSomething = false;
        Ray ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward);
        if (Physics.Raycast(ray, out raycastHit, 1000f))
        {
            hitSomething = true;
            this.LookPosition = raycastHit.point;
        }
        else
        {
            this.LookPosition = ray.origin + ray.direction * 1000f;
        }
        this.LaserLine.SetPosition(0, this.GunPipe.position);
        if (this.Holding != null)
        {
            this.LaserLine.SetPosition(1, this.Holding.position);
        }
        else
        {
            this.LaserLine.SetPosition(1, this.LookPosition);
        }
        if (this.Holding == null)
        {
            this.LaserLine.enabled = true;
            // Selection and grabbing run only once the post-throw cooldown has passed; until then
            // the current selection is left unchanged.
            if (this.AllowGrab < (double)Time.timeSinceLevelLoad)
            {
                bool foundTarget = false;
                bool isBrokenPart = false;
                if (hitSomething)
                {
                    // A Person above the hit collider is grabbable even when no Rigidbody
                    // qualifies.
                    Person person = raycastHit.collider.GetComponentInParent<Person>();
                    // The Rigidbody is looked for on the collider's own object first, then on its
                    // parents.
                    Rigidbody body = raycastHit.collider.transform.GetComponent<Rigidbody>();
                    if (body == null)
                    {
                        body = raycastHit.collider.transform.GetComponentInParent<Rigidbody>();
                    }
                    // Bodies sharing the gun's root belong to the robot itself and are rejected.
                    // Bodies inside a DestructionGroup and entities flagged NoGravGunPickup are
                    // rejected too.
                    if (body != null && body.transform.root == base.transform.root)
                    {
                        body = null;
                    }
                    if (body != null && body.GetComponentInParent<DestructionGroup>() != null)
                    {
                        body = null;
                    }
                    if (body != null && body.GetComponentInParent<Entity>() != null && body.GetComponentInParent<Entity>().NoGravGunPickup)
                    {
                        body = null;
                    }
                    if (body != null || person != null)
                    {
                        foundTarget = true;
                        GameObject target = raycastHit.collider.gameObject;
                        // A person is selected as a whole, and a plain body at its Rigidbody's
                        // object. Otherwise the hit collider's own object is kept and treated as a
                        // broken piece of its DestructionGroup.
                        if (person != null)
                        {
                            target = person.gameObject;
                        }
                        else if (target.GetComponentInParent<DestructionGroup>() == null)
                        {
                            target = body.gameObject;
                        }
                        else
                        {
                            isBrokenPart = true;
                        }
                        // The setup below runs only when the aimed-at object changes, so the
                        // highlight isn't rebuilt every tick.
                        if (this.LastSelected != target)
                        {
                            if (this.LastHigh != null)
                            {
                                this.LastHigh.Off();
                            }
                            if (this.LastEntity != null)
                            {
                                this.LastEntity.Grabbed = false;
                                this.LastEntity = null;
                            }
                            this.LastSelected = target;
                            // An Entity supplies its own Highlighter; other objects reuse the one
                            // on the object or get one added.
                            if (target.GetComponent<Entity>() != null)
                            {
                                this.LastEntity = target.GetComponent<Entity>();
                                this.LastHigh = this.LastEntity.Highlighter;
                                this.LastEntity.Grabbed = true;
                            }
                            else if (this.LastSelected.GetComponent<Highlighter>() != null)
                            {
                                this.LastHigh = this.LastSelected.GetComponent<Highlighter>();
                            }
                            else
                            {
                                this.LastHigh = this.LastSelected.AddComponent<Highlighter>();
                            }
                            this.LastHigh.SeeThroughOff();
                            this.LastHigh.On(Color.green);
                            this.Offset = Vector3.zero;
                            Renderer targetRenderer = this.LastSelected.GetComponent<Renderer>();
                            if (targetRenderer == null)
                            {
                                targetRenderer = this.LastSelected.GetComponentInChildren<Renderer>();
                            }
                            // Offset is half the renderer's bounds diagonal, with the diagonal
                            // capped at 10. A diagonal of 4 puts the object 2 units in front of
                            // GunPipe, while a diagonal of 30, or no renderer, gives 5.
                            if (targetRenderer != null && targetRenderer.bounds.size.magnitude <= 10f)
                            {
                                this.Offset = Vector3.forward * targetRenderer.bounds.size.magnitude;
                            }
                            else
                            {
                                this.Offset = Vector3.forward * 10f;
                            }
                            this.Offset *= 0.5f;
                        }
                        // Fire on a selection grabs it. The throw window opens 0.25 s later, so
                        // the same press doesn't throw it straight back out.
                        if (Input.GetButton("Firegun") || Input.GetAxis("Firegun Gamepad") > 0.1f)
                        {
                            this.AllowThrow = Time.timeSinceLevelLoad + 0.25f;
                            Debug.Log("Grabbed " + ((body == null) ? person.gameObject.name : body.gameObject.name));
                            if (person != null)
                            {
                                // A person's CharacterController is switched off while the person
                                // is held.
                                target.GetComponent<CharacterController>().enabled = false;
                            }
                            // A broken piece is detached from its group and reported to the group
                            // as broken before it is held.
                            if (isBrokenPart)
                            {
                                DestructionGroup group = this.LastSelected.GetComponentInParent<DestructionGroup>();
                                this.LastSelected.transform.parent = null;
                                group.BrokenPart(this.LastSelected.GetComponent<DestroyIt.Destructible>());
                            }
                            this.Holding = this.LastSelected.transform;
                            this.LastHoldingHigh = this.LastHigh;
                            // A SpawnVehicle above the object has UnparentChildOnMove cleared
                            // before the object is reparented.
                            SpawnVehicle spawner = this.Holding.GetComponentInParent<SpawnVehicle>();
                            if (spawner != null)
                            {
                                spawner.UnparentChildOnMove = false;
                            }
                            // The body is stopped and made kinematic with collisions off, so
                            // physics no longer moves it and it collides with nothing while
                            // carried.
                            if (body != null)
                            {
                                body.velocity = Vector3.zero;
                                body.angularVelocity = Vector3.zero;
                                body.isKinematic = true;
                                body.detectCollisions = false;
                            }
                            // Under GunPipe the object follows the gun's aim, and Offset is read
                            // in GunPipe's local space.
                            this.Holding.transform.parent = this.GunPipe;
                            this.Holding.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                            if (this.FireAudioSource != null)
                            {
                                this.FireAudioSource.Play();
                            }
                        }
                    }
                }
                // When nothing valid is under the crosshair, the previous selection loses its
                // highlight and its Grabbed flag.
                if (!foundTarget && this.LastSelected != null)
                {
                    this.LastSelected = null;
                    this.LastHigh.Off();
                    this.LastHigh = null;
                    if (this.LastEntity != null)
                    {
                        this.LastEntity.Grabbed = false;
                        this.LastEntity = null;
                    }
                }
            }
        }
        else
        {
            // Each tick the held object moves 5% of the remaining way to Offset, so it eases in: a
            // gap of 2 units shrinks to 1.9 after one tick.
            this.Holding.transform.localPosition = Vector3.Lerp(this.Holding.transform.localPosition, this.Offset, 0.05f);
            // A throw needs the fire button held and the 0.25 s grab window passed; it then blocks
            // new grabs for 1 s.
            if (this.AllowThrow < (double)Time.timeSinceLevelLoad && (Input.GetButton("Firegun") || Input.GetAxis("Firegun Gamepad") > 0.1f))
            {
                this.AllowGrab = Time.timeSinceLevelLoad + 1f;
                Debug.Log("Threw " + this.Holding.gameObject.name);
                if (this.LastEntity != null)
                {
                    // Marks the entity as recently thrown with a timer of 20.
                    this.LastEntity.recentlyThrownTimer = 20f;
                }
                this.Holding.transform.parent = null;
                // Each enabled, active collider of the thrown object, except wheel colliders, is
                // set to ignore the robot's collider, so the launch can't hit the robot.
                foreach (Collider collider in this.Holding.GetComponentsInChildren<Collider>())
                {
                    if (!(collider.GetType() == typeof(WheelCollider)))
                    {
                        if (collider.enabled)
                        {
                            if (collider.gameObject.activeSelf)
                            {
                                Physics.IgnoreCollision(this.Robot.GetComponent<Collider>(), collider);
                            }
                        }
                    }
                }
                // Saved velocities on a KeepVelocity component are cleared before the new launch
                // velocity is set.
                KeepVelocity keepVelocity = this.Holding.GetComponent<KeepVelocity>();
                if (keepVelocity != null && keepVelocity.SavedVelocities != null)
                {
                    keepVelocity.SavedVelocities.Clear();
                }
                // A Rigidbody is added if there is none, for example on a person grabbed without
                // one, so everything thrown gets physics.
                if (this.Holding.GetComponent<Rigidbody>() == null)
                {
                    this.Holding.gameObject.AddComponent<Rigidbody>();
                }
                if (this.Holding.GetComponent<Rigidbody>() != null)
                {
                    this.Holding.GetComponent<Rigidbody>().isKinematic = false;
                    this.Holding.GetComponent<Rigidbody>().detectCollisions = true;
                    this.Holding.GetComponent<Rigidbody>().drag = 0f;
                    // Launches at 100 units per second along the camera ray, with drag removed.
                    this.Holding.GetComponent<Rigidbody>().velocity = ray.direction * 100f;
                    // An object whose root is on the CarAI layer is moved to the Vehicles layer.
                    if (this.Holding.root.gameObject.layer == LayerMask.NameToLayer("CarAI"))
                    {
                        MiscFunc.SetLayer(LayerMask.NameToLayer("Vehicles"), this.Holding, true);
                    }
                }
                // AI driving is turned off on a thrown car.
                if (this.Holding.GetComponent<Max_CarAIControl>())
                {
                    this.Holding.GetComponent<Max_CarAIControl>().enabled = false;
                }
                // Clearing Holding hands control back to target selection on the next tick.
                this.LastHoldingHigh = null;
                this.Holding = null;
                if (this.ReleaseAudioSource != null)
                {
                    this.ReleaseAudioSource.Play();
                }
            }
        }
    }
}
