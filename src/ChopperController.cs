/*
 * Flies a physics-driven helicopter by turning axis input into forces and torques on its
 * Rigidbody, and drives its engine audio, propeller models, smoke and exhaust particles and an
 * on-screen HUD from the same state. Start launches the StartEngine coroutine, which runs Init for
 * audio and smoke, swaps in the spinning propellers and sets engineRunning. Each FixedUpdate then
 * runs Inputs, EngineFunc, Sounds, Visual and Particles in that order. Inputs fills the input,
 * speed and angle fields that the later steps and OnGUI read. OnDeath, raised by an Entity
 * component, stops the engine, and collisions above a speed threshold play a crash sound.
 */
using System;
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
[Serializable]
public class ChopperController : MonoBehaviour
{
    // --------- implementation ---------
    public bool dashBoard = true;
    public bool demoGUI;
    [HideInInspector]
    public bool engineRunning;
    [HideInInspector]
    public bool inputEnabled = true;
    [HideInInspector]
    public bool invertedControls;

    [HideInInspector]
    public float motorInput;
    [HideInInspector]
    public float rollInput;
    [HideInInspector]
    public float yawInput;
    [HideInInspector]
    public float pitchInput;
    [HideInInspector]
    public float pitchAngle;
    [HideInInspector]
    public float rollAngle;

    /// <summary>
    /// Vertical speed in local space, capped against MaxRaisingSpeed when applying lift; set each
    /// step by Inputs.
    /// </summary>
    float altitudeSpeed;
    /// <summary>
    /// Smoothed screen y position of the dashboard climb-rate arrow, kept between OnGUI calls.
    /// </summary>
    float altitudeSpeedIndicator;
    float yawSpeed;
    float pitchSpeed;
    float rollSpeed;
    /// <summary>
    /// Smoothed forward push that builds up with pitch angle; see Inputs.
    /// </summary>
    float fallG;
    /// <summary>
    /// Smoothed sideways push that builds up with roll angle.
    /// </summary>
    float rollG;
    Rigidbody body;
    /// <summary>
    /// Horizontal offset of the demo panel, fixed once in Start from the screen width.
    /// </summary>
    float guiWidth;


    // --------- settings ---------

    const float MULTIPLIER = 100;

    public Transform COM;
    public GameObject WaterLevel;
    public float EngineTorque = 500;
    public float idleEngineTorque = 125;
    public float YawTorque = 1000;
    public float RollTorque = 150;
    public float PitchTorque = 1000;
    public float LinearTorque = 750;
    public float MaxRaisingSpeed = 20;
    public float MaxYawSpeed = 1;
    public float deaccelerationYawSpeed = 500;
    public float altitude;
    public float airSpeed;
    public float gyro;

    public GameObject MainPropellerSpinning;
    public GameObject TailPropellerSpinning;
    public GameObject MainPropeller;
    public GameObject TailPropeller;
    public float PropellerRPM = 1000f;

    /// <summary>
    /// Rises from 0 to PropellerRPM over about ten seconds after start; Visual rotates the blades
    /// by this many degrees per physics step.
    /// </summary>
    private float CurrentPropellerRPM = 0f;
    GameObject EngineStart;
    public AudioClip EngineStartSound;
    GameObject EngineIdle;
    public AudioClip EngineIdleSound;
    GameObject EngineHard;
    public AudioClip EngineHardSound;
    GameObject EngineHardG;
    public AudioClip EngineHardGSound;
    GameObject EngineCrash;
    public AudioClip EngineCrashSound;
    public float engineBootTime = 2;
    public ParticleEmitter GroundSmoke;
    ParticleEmitter _groundSmoke;
    public ParticleEmitter[] normalExhaustGas;
    public ParticleEmitter[] heavyExhaustGas;
    public Texture2D altitudeIndicator;
    public Texture2D arrowIndicator;
    public Texture2D altitudeScale;
    /// <summary>
    /// True while FixedUpdate is still ramping CurrentPropellerRPM up; set by StartEngine.
    /// </summary>
    private Boolean SpeedingUpBladeRotation = false;
    /// <summary>
    /// Ramp progress from 0 to 1 fed to the RPM Lerp.
    /// </summary>
    private float t;

    void Awake()
    {
        // The centre of mass is the COM child's local position scaled axis by axis by this
        // object's scale, e.g. COM at (0, 1, 0) with scale 2 gives (0, 2, 0).
        GetComponent<Rigidbody>().centerOfMass = new Vector3(COM.localPosition.x * transform.localScale.x, COM.localPosition.y * transform.localScale.y, COM.localPosition.z * transform.localScale.z);
        // This limit stays in force only until Start raises it to 5.
        GetComponent<Rigidbody>().maxAngularVelocity = 0.5f;
    }

    void Start()
    {
        guiWidth = Screen.width / 2f - 200;
        // Particles runs on this 0.05 s timer and also in every FixedUpdate.
        StartCoroutine("StartEngine");
        InvokeRepeating("Particles", 0.05f, 0.05f);

        body = GetComponent<Rigidbody>();
        body.maxAngularVelocity = 5;
        body.solverIterationCount = 12;

        // Entity is optional; without it OnDeath is never wired up and the engine keeps running.
        Entity entity = GetComponent<Entity>();
        if(entity != null)
        {
            entity.OnDeath += OnDeath;
        }
    }

    //This function initializes the audio for the object.

    IEnumerator Init()
    {
        // Plays the start clip once and destroys its holder object when the clip ends; Sounds
        // fades it out meanwhile.
        if (EngineStartSound)
        {
            EngineStart = new GameObject("EngineStart");
            EngineStart.transform.position = transform.position;
            EngineStart.transform.parent = transform;
            EngineStart.AddComponent<AudioSource>();
            EngineStart.GetComponent<AudioSource>().minDistance = 100;
            EngineStart.GetComponent<AudioSource>().clip = EngineStartSound;
            EngineStart.GetComponent<AudioSource>().Play();
            Destroy(EngineStart, EngineStartSound.length);
        }

        if (GroundSmoke)
        {
            // The smoke emitter is created at the origin; Particles moves it to the ground point
            // under the helicopter.
            _groundSmoke = Instantiate(GroundSmoke, Vector3.zero, Quaternion.identity);
        }

        // Loop sources are created only after the boot delay and start silent at volume 0, so
        // Sounds fades them in.
        yield return new WaitForSeconds(engineBootTime);
   
        if (EngineIdleSound)
        {
            EngineIdle = new GameObject("EngineIdle");
            EngineIdle.transform.position = transform.position;
            EngineIdle.transform.parent = transform;
            EngineIdle.AddComponent<AudioSource>();
            EngineIdle.GetComponent<AudioSource>().minDistance = 100;
            EngineIdle.GetComponent<AudioSource>().volume = 0;
            EngineIdle.GetComponent<AudioSource>().clip = EngineIdleSound;
            EngineIdle.GetComponent<AudioSource>().Play();
            EngineIdle.GetComponent<AudioSource>().loop = true;
        }

        if (EngineHardSound)
        {
            EngineHard = new GameObject("EngineHard");
            EngineHard.transform.position = transform.position;
            EngineHard.transform.parent = transform;
            EngineHard.AddComponent<AudioSource>();
            EngineHard.GetComponent<AudioSource>().minDistance = 100;
            EngineHard.GetComponent<AudioSource>().volume = 0;
            EngineHard.GetComponent<AudioSource>().clip = EngineHardSound;
            EngineHard.GetComponent<AudioSource>().Play();
            EngineHard.GetComponent<AudioSource>().loop = true;
        }

        if (EngineHardGSound)
        {
            EngineHardG = new GameObject("EngineHardG");
            EngineHardG.transform.position = transform.position;
            EngineHardG.transform.parent = transform;
            EngineHardG.AddComponent<AudioSource>();
            EngineHardG.GetComponent<AudioSource>().minDistance = 100;
            EngineHardG.GetComponent<AudioSource>().volume = 0;
            EngineHardG.GetComponent<AudioSource>().clip = EngineHardGSound;
            EngineHardG.GetComponent<AudioSource>().Play();
            EngineHardG.GetComponent<AudioSource>().loop = true;
        }
    }

    IEnumerator StartEngine()
    {
        // Init runs as its own coroutine and is not waited on, so the engine counts as running
        // before the loop sounds exist; Sounds checks them for null.
        StartCoroutine("Init");
        MainPropeller.SetActive(true);
        TailPropeller.SetActive(true);
        MainPropellerSpinning.SetActive(false);
        TailPropellerSpinning.SetActive(false);
        // After 0.1 s the still propeller models are hidden and the spinning ones shown.
        yield return new WaitForSeconds(0.1f);
        MainPropeller.SetActive(false);
        TailPropeller.SetActive(false);
        MainPropellerSpinning.SetActive(true);
        TailPropellerSpinning.SetActive(true);
        engineRunning = true;

        t = 0f;
        SpeedingUpBladeRotation = true;
    }

    void FixedUpdate()
    {
        // Puts the start sound's minDistance back to 100 if anything lowered it while it plays.
        if (EngineStart != null && EngineStart.GetComponent<AudioSource>().minDistance < 100)
        {
            EngineStart.GetComponent<AudioSource>().minDistance = 100;
        }
        // Inputs must come first because EngineFunc, Sounds and Particles use the values it writes
        // this step.
        Inputs();
        EngineFunc();
        Sounds();
        Visual();
        Particles();

        //Continue to speed up the rotation of the blades
        if(SpeedingUpBladeRotation && CurrentPropellerRPM == PropellerRPM)
        {
            SpeedingUpBladeRotation = false;
        }
        if (SpeedingUpBladeRotation && CurrentPropellerRPM != PropellerRPM)
        {
            // t grows by deltaTime/10, so the ramp takes ten seconds of physics time; clamping t
            // to 1 makes the Lerp hit PropellerRPM exactly, which ends the ramp.
            t += Time.deltaTime / 10.0f;
            if(t >= 1)
            {
                t = 1;
            }
            CurrentPropellerRPM = Mathf.Lerp(0, PropellerRPM, t);
        }
    }

    /// <summary>
    /// Shows the still propellers again and clears engineRunning, which stops EngineFunc, Sounds
    /// and Particles; Visual keeps rotating the hidden spinning models.
    /// </summary>
    private void OnDeath()
    {
        MainPropeller.SetActive(true);
        TailPropeller.SetActive(true);
        MainPropellerSpinning.SetActive(false);
        TailPropellerSpinning.SetActive(false);
        engineRunning = false;
    }

    void Inputs()
    {
        // Velocities are taken in local axes: y of linear velocity for climb rate, and y, x, z of
        // angular velocity for yaw, pitch and roll.
        altitudeSpeed = transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity).y;
        yawSpeed = transform.InverseTransformDirection(GetComponent<Rigidbody>().angularVelocity).y;
        pitchSpeed = transform.InverseTransformDirection(GetComponent<Rigidbody>().angularVelocity).x;
        rollSpeed = transform.InverseTransformDirection(GetComponent<Rigidbody>().angularVelocity).z;

        string axisName = "Vertical2";
        // Keyboard throttle allows only a little negative input, -0.1 to 1; gamepad throttle is
        // accelerate minus reverse with no clamp.
        motorInput = Mathf.Clamp(Input.GetAxis("Vertical"), -.1f, 1f);
        // In gamepad mode pitch reads "Vertical" instead of "Vertical2".
        if (Engine.Instance.GamepadMode == true)
        {
            axisName = "Vertical";
            motorInput = Input.GetAxis("Gamepad Accelerate") - Input.GetAxis("Gamepad Reverse");
        }
        if (inputEnabled)
        {
            // The two branches differ only in the sign of pitch; roll is always the negated
            // horizontal axis.
            if (invertedControls)
            {
                rollInput = Mathf.Clamp(-Input.GetAxis("Horizontal"), -1f, 1f);
                yawInput = Mathf.Clamp(Input.GetAxis("Horizontal2"), -1f, 1f);
                pitchInput = Mathf.Clamp(-Input.GetAxis(axisName), -1f, 1f);
            }
            else
            {
                rollInput = Mathf.Clamp(-Input.GetAxis("Horizontal"), -1f, 1f);
                yawInput = Mathf.Clamp(Input.GetAxis("Horizontal2"), -1f, 1f);
                pitchInput = Mathf.Clamp(Input.GetAxis(axisName), -1f, 1f);
            }
        }
        else
        {
            rollInput = 0;
            yawInput = 0;
            pitchInput = 0;
        }

        // Euler angles come in 0 to 360, so values of 180 and above are shifted down to give -180
        // to 180, e.g. 350 becomes -10.
        if (transform.localEulerAngles.x < 180)
        {
            pitchAngle = transform.localEulerAngles.x;
        }
        else
        {
            pitchAngle = transform.localEulerAngles.x - 360;
        }
        if (transform.localEulerAngles.z < 180)
        {
            rollAngle = transform.localEulerAngles.z;
        }
        else
        {
            rollAngle = transform.localEulerAngles.z - 360;
        }

        // The pushes ease toward angle times LinearTorque, e.g. 10 degrees of pitch at 750 aims at
        // 7500, so tilting the nose keeps accelerating the craft; new ForceMode() is
        // ForceMode.Force.
        fallG = Mathf.Lerp(fallG, pitchAngle * LinearTorque, Time.deltaTime);
        rollG = Mathf.Lerp(rollG, rollAngle * LinearTorque, Time.deltaTime);
        GetComponent<Rigidbody>().AddRelativeForce(Vector3.forward * fallG, new ForceMode());
        GetComponent<Rigidbody>().AddRelativeForce(Vector3.left * rollG, new ForceMode());

        if (WaterLevel)
        {
            // Altitude is measured above the WaterLevel object when one is set, otherwise above
            // world y = 0.
            altitude = transform.position.y - WaterLevel.transform.position.y;
        }
        else
        {
            altitude = transform.position.y;
        }
        // Reported air speed is the velocity magnitude scaled by 3.
        airSpeed = GetComponent<Rigidbody>().velocity.magnitude * 3;
        if (transform.localEulerAngles.z < 180)
        {
            // gyro is the negated roll angle, e.g. z = 10 gives -10 and z = 350 gives +10.
            gyro = -transform.localEulerAngles.z;
        }
        else
        {
            gyro = -(transform.localEulerAngles.z - 360);
        }
    }

    void EngineFunc()
    {
        if (engineRunning)
        {
            float inpRoll = Mathf.Abs(rollInput);
            float inpPitch = Mathf.Abs(pitchInput);
            float vel = body.velocity.magnitude;
            float rollMultip = 1.0f;
            float pitchMultip = 1.0f;
            // Because vel exceeds 2 here, vel - 0.5 is above 1 and factor is always 1, so roll
            // torque doubles and pitch torque is 2.5 times.
            if (vel > 2.0f)
            {
                float factor = Mathf.Clamp(vel - 0.5f, 0f, 1.0f);
                rollMultip = Mathf.Lerp(1.0f, 2.0f, factor);
                pitchMultip = Mathf.Lerp(1.0f, 2.5f, factor);
            }

            if (motorInput != 0f)
            {
                // Lift is applied only while climbing slower than MaxRaisingSpeed; at zero
                // throttle a steady idle lift is used instead.
                if (altitudeSpeed < MaxRaisingSpeed)
                {
                    if (motorInput < 0)
                    {
                        // Negative throttle is cut to 1% before use, so full keyboard descent of
                        // -0.1 gives -0.001 of EngineTorque.
                        motorInput *= 0.01f;
                    }
                    body.AddRelativeForce(Vector3.up * EngineTorque * MULTIPLIER * motorInput);
                }
            }
            else
            {
                body.AddRelativeForce(Vector3.up * idleEngineTorque * MULTIPLIER);
            }

            // ------------ yaw torque --------------------------------------------
            if (yawInput > 0.1f || yawInput < -0.1f)
            {
                // Yaw torque is added only while turning slower than MaxYawSpeed in the input's
                // direction; inside the 0.1 dead zone, torque against yawSpeed damps the spin.
                if (yawSpeed < MaxYawSpeed && yawInput > 0)
                {
                    body.AddRelativeTorque(Vector3.up * YawTorque * MULTIPLIER * yawInput);
                }
                if (yawSpeed > -MaxYawSpeed && yawInput < 0)
                {
                    body.AddRelativeTorque(Vector3.up * YawTorque * MULTIPLIER * yawInput);
                }
            }
            else
            {
                body.AddRelativeTorque(Vector3.up * deaccelerationYawSpeed * MULTIPLIER * -yawSpeed);
            }

            // ------------ roll and loop torque --------------------------------------------
            if ((rollSpeed > -1 && rollInput < 0) || (rollSpeed < 1 && rollInput > 0))
            {
                // Roll torque is added only while roll speed in the input's direction is below 1.
                body.AddRelativeTorque(Vector3.forward * RollTorque * MULTIPLIER * rollInput * rollMultip);
            }
            // Self-levelling of roll runs when roll input is near zero or when pitch clearly
            // dominates.
            if ((inpRoll < 0.1f || (inpPitch > 0.5f && inpRoll < 0.5f)))
            {
                // angle is the signed shortest turn back to level, e.g. z = 350 gives +10.
                float angle = Mathf.DeltaAngle(transform.rotation.eulerAngles.z, 0f);
                float absa = Mathf.Abs(angle);
                // The corrective angle is capped by how far off level the craft is: ±7 beyond 45
                // degrees, ±3 beyond 5, else ±1.5; e.g. z = 300 gives 60, capped to 7, for 140000
                // torque.
                if (absa > 45.0f)
                    angle = angle > 0.0f ? Mathf.Min(angle, 7.0f) : Mathf.Max(angle, -7.0f);
                else if (absa > 5.0f)
                    angle = angle > 0.0f ? Mathf.Min(angle, 3.0f) : Mathf.Max(angle, -3.0f);
                else
                    angle = angle > 0.0f ? Mathf.Min(angle, 1.5f) : Mathf.Max(angle, -1.5f);
                body.AddRelativeTorque(Vector3.forward * angle * 20000f);
            }

            // ------------ pitch torque --------------------------------------------
            if (Mathf.Abs(pitchSpeed) < 0.5f)
            {
                body.AddRelativeTorque(Vector3.right * PitchTorque * MULTIPLIER * pitchInput * pitchMultip);
            }
            if ((inpPitch < 0.1f || (inpRoll > 0.5f && inpPitch < 0.5f)))
            {
                // Levels pitch by the signed step MoveTowardsAngle takes toward 0, at most 4
                // degrees, e.g. x = 350 steps to 354 giving +4, for 200000 torque.
                float angle = Mathf.DeltaAngle(transform.rotation.eulerAngles.x, Mathf.MoveTowardsAngle(transform.rotation.eulerAngles.x, 0f, 4.0f));
                body.AddRelativeTorque(Vector3.right * angle * 50000.0f);
            }
            // Above speed 2 a fixed yaw torque is added whose sign opposes rollSpeed; zero roll
            // speed counts as +1.
            if (vel > 2.0f)
            {
                float factor = (rollSpeed > 0.0f ? -1.0f : 1.0f);
                body.AddRelativeTorque(Vector3.up * 160000.0f * factor);
            }
        }

    }

    void Sounds()
    {
        if (engineRunning)
        {
            if (EngineStart)
            {
                // Fades the start sound by one volume unit per second once the engine runs.
                EngineStart.GetComponent<AudioSource>().volume -= Time.deltaTime;
            }
            // ------------ change pitch of idle audio source --------------------------------------------
            if (EngineIdleSound && EngineIdle != null)
            {
                // Idle and hard loops ease toward the throttle clamped to their ranges at rate
                // deltaTime*2, so at zero throttle they settle at pitch 0.8 and volume 0.5.
                EngineIdle.GetComponent<AudioSource>().pitch = Mathf.Lerp(EngineIdle.GetComponent<AudioSource>().pitch, Mathf.Clamp(motorInput, 0.8f, 1f), Time.deltaTime * 2);
                EngineIdle.GetComponent<AudioSource>().volume = Mathf.Lerp(EngineIdle.GetComponent<AudioSource>().volume, Mathf.Clamp(motorInput, 0.5f, 0.8f), Time.deltaTime * 2);
            }

            // ------------ change volume of hard audio sources --------------------------------------------
            if (EngineHardGSound && EngineHardG != null)
            {
                // Volume follows throttle times pitch angle over 25, e.g. full throttle at 10
                // degrees gives 0.4, and never falls below 0.25.
                EngineHardG.GetComponent<AudioSource>().volume = Mathf.Clamp(motorInput * pitchAngle / 25, 0.25f, 1f);
            }

            if (EngineHardSound && EngineHard != null)
            {
                EngineHard.GetComponent<AudioSource>().pitch = Mathf.Lerp(EngineHard.GetComponent<AudioSource>().pitch, Mathf.Clamp(motorInput, 0.8f, 1f), Time.deltaTime * 2);
                EngineHard.GetComponent<AudioSource>().volume = Mathf.Lerp(EngineHard.GetComponent<AudioSource>().volume, Mathf.Clamp(motorInput, 0.5f, 1f), Time.deltaTime * 2);
            }
        }
    }

    void Visual()
    {
        // The rotation is in degrees per physics step, so blade speed depends on the fixed
        // timestep.
        MainPropellerSpinning.transform.Rotate(Vector3.up * CurrentPropellerRPM);
        TailPropellerSpinning.transform.Rotate(Vector3.right * CurrentPropellerRPM);
    }

    void Particles()
    {
        if (engineRunning)
        {
            if (GroundSmoke && _groundSmoke != null)
            {
                Debug.DrawRay(transform.position, -transform.up * 50, Color.red);
                RaycastHit hit;
                // Smoke emits only when ground lies within 20 units below; the debug ray is drawn
                // 50 units long.
                if (Physics.Raycast(transform.position, -transform.up, out hit, 20))
                {
                    _groundSmoke.emit = true;
                    _groundSmoke.transform.position = hit.point;
                }
                else
                {
                    _groundSmoke.emit = false;
                }
            }
            // Exhaust emitters update only if both arrays are non-empty.
            if(normalExhaustGas.Length > 0 && heavyExhaustGas.Length > 0)
            {
                for (int j = 0; j < normalExhaustGas.Length; j++)
                {
                    // Below 15 air speed, light exhaust shows under 0.25 throttle and heavy
                    // exhaust above it; at exactly 0.25 neither emits.
                    if (airSpeed < 15 && motorInput < 0.25f)
                    {
                        normalExhaustGas[j].emit = true;
                    }
                    else
                    {
                        normalExhaustGas[j].emit = false;
                    }
                }
                for (int j = 0; j < heavyExhaustGas.Length; j++)
                {
                    if (airSpeed < 15 && motorInput > 0.25f)
                    {
                        heavyExhaustGas[j].emit = true;
                    }
                    else
                    {
                        heavyExhaustGas[j].emit = false;
                    }
                }
            }
        }
    }

    void OnGUI()
    {
        if (demoGUI)
        {
            GUI.backgroundColor = Color.black;
            GUI.Box(new Rect(Screen.width - 410 - guiWidth, 10, 400, 180), string.Empty);
            //Altitude Speed
            GUI.Label(new Rect(Screen.width - 400 - guiWidth, 10, 400, 150), "Altitude : " + Mathf.CeilToInt(altitude));
            GUI.Label(new Rect(Screen.width - 400 - guiWidth, 30, 400, 150), "Air Speed : " + Mathf.CeilToInt(airSpeed));
            GUI.Label(new Rect(Screen.width - 400 - guiWidth, 50, 400, 150), "Gyroscope Degree: " + Mathf.CeilToInt(gyro));
            GUI.Label(new Rect(Screen.width - 400 - guiWidth, 70, 400, 150), "Pitch Degree: " + Mathf.CeilToInt(pitchAngle));
            GUI.Label(new Rect(Screen.width - 400 - guiWidth, 90, 400, 150), "Yaw Torque : " + Mathf.CeilToInt(YawTorque * yawSpeed));
            GUI.Label(new Rect(Screen.width - 400 - guiWidth, 110, 400, 150), "Roll Torque: " + Mathf.CeilToInt(RollTorque * rollInput));
   
            GUI.backgroundColor = Color.blue;
            // Negative heights draw the bars upward from y = 165: the blue bar shows positive
            // throttle and the red bar negative throttle, each up to 100 pixels.
            GUI.Button(new Rect(Screen.width - 30 - guiWidth, 165, 10, Mathf.Clamp(-motorInput * 100, -100, 0)), string.Empty);
            GUI.backgroundColor = Color.red;
            GUI.Button(new Rect(Screen.width - 45 - guiWidth, 165, 10, Mathf.Clamp(motorInput * 100, -100, 0)), string.Empty);

            if (!invertedControls)
            {
                // Each button press flips invertedControls, and the label shows the mode it
                // switches to.
                if (GUI.Button(new Rect(25, 25, 200, 50), "Inverted Controls"))
                {
                    invertedControls = true;
                }
            }
            else
            {
                if (GUI.Button(new Rect(25, 25, 200, 50), "Preferred Controls"))
                {
                    invertedControls = false;
                }
            }
        }
        if (dashBoard)
        {
            if (!altitudeIndicator || !altitudeScale || !arrowIndicator)
                Debug.LogError("One of your Dashboard Texture2D is missing!");
            else
            {
                // The arrow's y eases toward 350 minus ten times vertical speed, clamped to ±550,
                // e.g. falling at 5 gives 400.
                altitudeSpeedIndicator = Mathf.Lerp(altitudeSpeedIndicator, Mathf.Clamp(-GetComponent<Rigidbody>().velocity.y * 10 + 350, -550, 550), Time.deltaTime);
                GUI.backgroundColor = Color.white;
                GUI.Label(new Rect(200, 350, 50, 50), string.Empty + motorInput.ToString("0.0"));
                GUI.Button(new Rect(190, 350, 45, 30), string.Empty);
                GUI.Label(new Rect(Screen.width - 250, 350, 50, 50), string.Empty + altitude.ToString("000.0"));
                GUI.Button(new Rect(Screen.width - 260, 350, 70, 30), string.Empty);
                GUI.DrawTexture(new Rect(Screen.width - 210, altitudeSpeedIndicator, 25, 25), arrowIndicator);

                GUI.backgroundColor = Color.yellow;
                // The altitude bar grows upward two pixels per unit, filling 400 pixels at
                // altitude 200.
                GUI.DrawTexture(new Rect(Screen.width - 180, Screen.height - 350, 10, Mathf.Clamp(-altitude * 2, -400, 0)), altitudeIndicator);
                GUI.DrawTexture(new Rect(Screen.width - 185, Screen.height - 675, 20, 350), altitudeScale);
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only impacts faster than 15 play the crash clip, at a random pitch of 0.8 to 1.2; its
        // object is destroyed when the clip ends.
        if (collision.relativeVelocity.magnitude > 15)
        {
            if(EngineCrashSound == null)
            {
                return;
            }
            EngineCrash = new GameObject("EngineCrash");
            EngineCrash.transform.position = transform.position;
            EngineCrash.transform.parent = transform;
            EngineCrash.AddComponent<AudioSource>();
            EngineCrash.GetComponent<AudioSource>().minDistance = 10;
            EngineCrash.GetComponent<AudioSource>().clip = EngineCrashSound;
            EngineCrash.GetComponent<AudioSource>().Play();
            EngineCrash.GetComponent<AudioSource>().pitch = UnityEngine.Random.Range(0.8f, 1.2f);
            Destroy(EngineCrash, EngineCrashSound.length);
        }
    }
}
