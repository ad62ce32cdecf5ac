using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Car;

/// <summary>
/// Drives the car only through CarController.Move, as a player's input would. Each fixed step picks
/// one of four actions: stop, reverse, hold at a light, or drive toward m_Target.
/// </summary>
[RequireComponent(typeof (CarController))]
public class Max_CarAIControl : MonoBehaviour
{
    public enum BrakeCondition
    {
        NeverBrake,                 // the car simply accelerates at full throttle at all times, no counter-driving
        TargetDirectionDifference,  // the car will brake according to the upcoming change in direction of the target. Useful for route-based AI, slowing for corners.
        TargetDistance,             // the car will brake as it approaches its target, regardless of the target's direction. Useful if you want the car to
                                    // head for a stationary target and come to rest when it arrives there.
    }

    // This script provides input to the car controller in the same way that the user control script does.
    // As such, it is really 'driving' the car, with no special physics or animation tricks to make the car behave properly.

    // "wander" is the random steering that the car does while driving, to prevent it from heading in a dead-straight line.
    // These settings affect the strength of that offset, and the relative scale of it (Stronger wander with lower speed can
    // mean the car is steered away from the target, then back towards it, which is normal).

    // 'Cautiousness' requires some explanation. It represents how cautious the AI is when controlling the car (i.e. how slowly
    // it goes). This cautiousness can either be applied consistently, or scaled with the road conditions. For instance, if the
    // road is slippery you may want the car AI to drive more cautiously, regardless of the target. However normally, you might
    // want the car AI to slow down only when necessary - such as when it is approaching a sharp turn, or another car is obstructing
    // its path.

    [SerializeField, Range(0, 1)] private float m_CautiousSpeedFactor = 0.05f;   // Percentage of max speed to use when being maximally cautious (0-1)
    [SerializeField, Range(0, 180)] private float m_CautiousMaxAngle = 50f;     // Angle of approaching corner to treat as warranting maximum caution
    [SerializeField] private float m_CautiousMaxDistance = 100f;                // Distance at which distance-based cautiousness begins
    [SerializeField] private float m_CautiousAngularVelocityFactor = 30f;       // How cautious the AI should be when considering its own current angular velocity
                                                                                // (i.e. easing off the accelerator when spinning)
    [SerializeField] private float m_SteerSensitivity = 0.05f;                  // How sensitively the AI uses steering input to turn to the desired direction
    [SerializeField] private float m_AccelSensitivity = 0.04f;                  // How sensitively the AI uses the accelerator to reach the current desired speed
    [SerializeField] private float m_BrakeSensitivity = 1f;                     // How sensitively the AI uses the brake to reach the current desired speed
    [SerializeField] private float m_LateralWanderDistance = 3f;                // The lateral distance the AI will try to wander by
    [SerializeField] private float m_LateralWanderSpeed = 0.1f;                 // The relative speed at which the AI will wander
    [SerializeField, Range(0, 1)] private float m_AccelWanderAmount = 0.1f;     // How much the AI will wander from the maximum speed
    [SerializeField] private float m_AccelWanderSpeed = 0.1f;                   // The relative speed at which the AI will wander
    [SerializeField] private BrakeCondition m_BrakeCondition = BrakeCondition.TargetDistance;       // What should the AI consider when accelerating/braking?
    [SerializeField] private bool m_Driving = false;                             // Whether the AI is currently actively driving or stopped.
    [SerializeField] private Transform m_Target;                                // 'Target' the target object to aim for.
    [SerializeField] private bool m_StopWhenTargetReached = false;              // If selected, the car will move on to a following waypoint when the target is reached.
    [SerializeField] private float m_ReachTargetThreshold = 2.0f;               // Proximity to target to consider the target reached.

    private float m_RandomPerlin;               // Used for offsetting noise wander.
    private CarController m_CarController;      // Reference to actual car controller we are controlling
    private float m_AvoidOtherCarTime;          // time until which to avoid the car we recently collided with
    private float m_AvoidOtherCarSlowdown;      // how much to slow down due to colliding with another car, whilst avoiding
    private float m_AvoidPathOffset;            // direction (-1 or 1) in which to offset path to avoid other car, whilst avoiding
    private Rigidbody m_Rigidbody;

    public bool Attacker = false;
    bool stoppedAtLight;
    public bool isAttacking;
    public bool isScared;
    float originalMaxSpeed;
    public float ScaredOffTime;
    float oldReachThreshold;
    float originalCautiousSpeedFactor;
    public List<CustomVehicleWaypoint> Visited;

    public float DisableAITime;

    public float AttackingMaxSpeed = 70f;
    public float TimeScared = 6f; // seconds, compared against Time.timeSinceLevelLoad
    public float scareDistance = 10f;
    public float ScaredMaxSpeed = 70f;
    public float StoppedTime = 0;
    public float ReverseTime = 0;
    public List<GameObject> ActivateOnAttack;

    private void Awake()
    {
        // get the car controller reference
        m_CarController = GetComponent<CarController>();
        // These values are kept so the calm state can restore them after attacking, fleeing or an
        // uphill stretch has overridden them.
        originalMaxSpeed = m_CarController.MaxSpeed;
        originalCautiousSpeedFactor = m_CautiousSpeedFactor;
        oldReachThreshold = m_ReachTargetThreshold;
        // Each car gets its own Perlin row between 0 and 100, so cars sample different noise and
        // do not wander in step.
        m_RandomPerlin = UnityEngine.Random.value * 100;
        m_Rigidbody = GetComponent<Rigidbody>();
        Visited = new List<CustomVehicleWaypoint>();
    }

    public void Start()
    {
        // A target set in the Inspector is kept; otherwise the car starts from the nearest
        // waypoint.
        if ( m_Target == null )
            GetClosestWaypoint();
    }

    /// <summary>
    /// Scans every waypoint in turn. With an empty list the current target is left unchanged.
    /// </summary>
    public void GetClosestWaypoint()
    {
        float closestDistance = float.MaxValue;
        CustomVehicleWaypoint closestWaypoint = null;

        foreach ( CustomVehicleWaypoint waypoint in Engine.Instance.AllVehicleWaypoints )
        {
            if ( Vector3.Distance(transform.position, waypoint.transform.position) < closestDistance )
            {
                closestDistance = Vector3.Distance(transform.position, waypoint.transform.position);
                closestWaypoint = waypoint;
            }
        }

        if ( closestWaypoint != null )
            SetTarget(closestWaypoint.transform);
    }


    public bool isReversing;
    /// <summary>
    /// Later in this step, steering is the angle to the aim point times m_SteerSensitivity,
    /// clamped: 10° gives 0.5 and 20° or more gives full lock. Lateral wander moves the aim point
    /// up to about m_LateralWanderDistance to either side. Accel wander of 0.1 scales the throttle
    /// between about 0.9 and 1.
    /// </summary>
    private void FixedUpdate()
    {
        // While disabled, no input is sent this step and the stuck timer does not advance.
        if ( DisableAITime > Time.timeSinceLevelLoad )
            return;

        // Refreshed before anything else, so it reads false as soon as ReverseTime has passed.
        isReversing = ReverseTime > Time.timeSinceLevelLoad;

        // switch to a following waypoint if it is already closer than the current target
        if ( m_Target != null && m_Target.GetComponent<CustomVehicleWaypoint>() != null )
        {
            CustomVehicleWaypoint wp = m_Target.GetComponent<CustomVehicleWaypoint>();

            // A car that has overshot its target skips ahead to a following waypoint that is
            // already nearer, instead of turning back. Only the first nearer one in list order is
            // taken.
            foreach ( CustomVehicleWaypoint nextPoint in wp.nextPoints )
            {
                if ( Vector3.Distance(nextPoint.transform.position, transform.position) < Vector3.Distance(transform.position, m_Target.position) )
                {
                    SetTarget(nextPoint.transform);
                    break;
                }
            }
        }

        //Alter AI settings for the current state
        if ( isAttacking )
        {
            // A factor of 1 makes the cautious speed equal MaxSpeed, so corners and distance no
            // longer slow the car.
            m_CautiousSpeedFactor = 1f;
            m_CarController.ChangeMaxSpeed(AttackingMaxSpeed);

            // The target here is whoever rammed the car. Once it is dead, the car switches its
            // attack objects off and rejoins the nearest waypoint.
            if ( m_Target != null && m_Target.GetComponent<Entity>().Dead )
            {
                isAttacking = false;
                foreach ( GameObject obj in ActivateOnAttack )
                {
                    obj.SetActive(false);
                }

                GetClosestWaypoint();
            }
        }
        else if ( isScared )
        {
            m_CautiousSpeedFactor = 1f;
            m_CarController.ChangeMaxSpeed(ScaredMaxSpeed);
            // Fleeing uses a reach radius of 5; the stored value comes back in the calm state.
            m_ReachTargetThreshold = 5f;

            // Fleeing ends once the time set by the last ramming has passed; each new hit pushes
            // that time back.
            if ( ScaredOffTime < Time.timeSinceLevelLoad )
            {
                isScared = false;
            }
        }
        else
        {
            // These are restored every step, which also undoes an uphill boost once the target is
            // no longer uphill.
            m_ReachTargetThreshold = oldReachThreshold;
            m_CautiousSpeedFactor = originalCautiousSpeedFactor;
            m_CarController.ChangeMaxSpeed(originalMaxSpeed);

            // Uphill waypoints remove caution and use ScaredMaxSpeed.
            if ( m_Target != null && m_Target.GetComponent<CustomVehicleWaypoint>() != null && m_Target.GetComponent<CustomVehicleWaypoint>().Uphill )
            {
                m_CautiousSpeedFactor = 1f;
                m_CarController.ChangeMaxSpeed(ScaredMaxSpeed);
            }
        }

        // The car the RTS camera follows is never handbraked here, even with m_Driving off; with no
        // target it gets no input at all.
        bool ControlledCar = RtsCamera.Instance != null && RtsCamera.Instance.FollowTarget != null && RtsCamera.Instance.FollowTarget.gameObject == gameObject;

        if ( (m_Target == null || !m_Driving) && !ControlledCar )
        {
            // Car should not be moving,
            // use handbrake to stop
            m_CarController.Move(0f, 0f, -1f, 1f);
        }
        else if ( m_Target != null )
        {
            //Reversing
            if ( ReverseTime > Time.timeSinceLevelLoad )
            {
                // Steering is opposite to the side the target is on. With the target on the right,
                // reversing while steering left swings the nose right, toward it.
                Vector3 TargetDirection = (m_Target.position - transform.position).normalized;
                float SteerStrength = Vector3.Dot(transform.right, TargetDirection);
                float horizontal = -Mathf.Sign(SteerStrength);

                // Full reverse, with the handbrake released.
                m_CarController.Move(horizontal, -1f, -1f, 0);
            }
            else
            {
                // Car should be moving
                Vector3 LocalVelocity = transform.InverseTransformVector(m_Rigidbody.velocity);
                // A forward speed below -0.1 counts as rolling back. Returning here skips the
                // stuck timer and the waypoint checks for this step.
                if ( LocalVelocity.z < -0.1f )
                {
                    // Car is moving backwards, but should be going forwards
                    // Use handbrake until the car stops rolling back
                    m_CarController.Move(0f, 0f, -1f, 1f);
                    return;
                }

                // Held at a red light with the handbrake on. The hold ends only when the target's
                // light is no longer red or the target is not a waypoint.
                if ( stoppedAtLight )
                {
                    m_CarController.Move(0f, 0f, -1f, 1f);
                    CustomVehicleWaypoint WP = m_Target.GetComponent<CustomVehicleWaypoint>();

                    if ( (stoppedAtLight && WP != null && WP.TrafficColour != TrafficLight.Red) || WP == null )
                    {
                        stoppedAtLight = false;
                    }
                    return;
                }

                // Stuck detection: staying under 1 unit/s forward or backward for more than 5
                // seconds of summed fixed steps starts 2 seconds of reversing.
                if ( Mathf.Abs(LocalVelocity.z) < 1f )
                {
                    StoppedTime += Time.fixedDeltaTime;

                    if ( StoppedTime > 5f )
                    {

                        ReverseTime = Time.timeSinceLevelLoad + 2f;
                        StoppedTime = 0f;

                    }
                }
                else
                {
                    StoppedTime = 0f;
                }

                Vector3 TargetDir = (m_Target.position - transform.position).normalized;
                float DotProduct = Vector3.Dot(transform.forward, TargetDir);

                // A target behind the car also triggers 2 seconds of reversing. That means a dot
                // below -0.8, about 143° or more off the nose, at a forward speed of 20 or less.
                if ( LocalVelocity.z <= 20f && DotProduct < -0.8 )
                {
                    ReverseTime = Time.timeSinceLevelLoad + 2f;
                }

                // Car is going forwards, or stationary
                // Work out the direction we need to head in
                Vector3 fwd = transform.forward;
                // Below 10% of MaxSpeed, the body's forward axis is used for heading; above it,
                // the actual direction of travel.
                if ( m_Rigidbody.velocity.magnitude > m_CarController.MaxSpeed*0.1f )
                {
                    fwd = m_Rigidbody.velocity;
                }
                // This is the value with no braking. Later, the gap to CurrentSpeed times a
                // sensitivity becomes the pedal input. Example: 10 below the desired speed with
                // 0.04 gives 0.4 throttle; 10 above it with 1 gives -1, full brake.
                float desiredSpeed = m_CarController.MaxSpeed;

                // now it's time to decide if we should be slowing down...
                switch ( m_BrakeCondition )
                {
                    case BrakeCondition.TargetDirectionDifference:
                        {
                            // the car will brake according to the upcoming change in direction of the target. Useful for route-based AI, slowing for corners.

                            // check out the angle of our target compared to the current direction of the car
                            float approachingCornerAngle = Vector3.Angle(m_Target.forward, fwd);

                            // also consider the current amount we're turning, multiplied up and then compared in the same way as an upcoming corner angle does,
                            // so that the AI can ease off the accelerator when it's turning a corner
                            float spinningAngle = m_Rigidbody.angularVelocity.magnitude*m_CautiousAngularVelocityFactor;

                            // if it's different to our current angle, we need to be cautious (i.e. slow down) a certain amount
                            float cautiousnessRequired = Mathf.InverseLerp(0, m_CautiousMaxAngle,
                                                                            Mathf.Max(spinningAngle, approachingCornerAngle));
                            // Example: m_CautiousMaxAngle 50 and a 25° corner give cautiousness
                            // 0.5. With MaxSpeed 100 and factor 0.05, desired speed is Lerp(100,
                            // 5, 0.5) = 52.5.
                            desiredSpeed = Mathf.Lerp(m_CarController.MaxSpeed, m_CarController.MaxSpeed*m_CautiousSpeedFactor,
                                                        cautiousnessRequired);
                            break;
                        }

                    case BrakeCondition.TargetDistance:
                        {
                            // the car will brake as it approaches its target, regardless of the target's direction. Useful if you want the car to
                            // head for a stationary target and come to rest when it arrives there.

                            // check out the distance to target
                            Vector3 delta = m_Target.position - transform.position;
                            // The bounds are reversed: this is 0 at m_CautiousMaxDistance or
                            // farther and 1 at the target. With 100 and a distance of 40 it gives
                            // 0.6.
                            float distanceCautiousFactor = Mathf.InverseLerp(m_CautiousMaxDistance, 0, delta.magnitude);

                            // also consider the current amount we're turning, multiplied up and then compared in the same way as an upcoming corner angle does,
                            // so that the AI can ease off the accelerator when it's turning
                            float spinningAngle = m_Rigidbody.angularVelocity.magnitude*m_CautiousAngularVelocityFactor;
                            // Example: an angular speed of 1 rad/s times 30 gives 30, which is 0.6
                            // of a 50° maximum. The larger of this and the distance factor
                            // applies.
                            float cautiousnessRequired = Mathf.Max(
                                                            Mathf.InverseLerp(0, m_CautiousMaxAngle, spinningAngle),
                                                            distanceCautiousFactor
                                                            );
                            desiredSpeed = Mathf.Lerp(m_CarController.MaxSpeed, m_CarController.MaxSpeed*m_CautiousSpeedFactor,
                                                        cautiousnessRequired);
                            break;
                        }

                    // Leaves desiredSpeed at MaxSpeed.
                    case BrakeCondition.NeverBrake:
                        break;
                }


                // Evasive action due to collision with other cars:

                // our target position starts off as the 'real' target position
                Vector3 offsetTargetPos = m_Target.position;

                // if are we currently taking evasive action to prevent being stuck against another car:
                if ( Time.time < m_AvoidOtherCarTime )
                {
                    // slow down if necessary (if we were behind the other car when collision occured)
                    desiredSpeed *= m_AvoidOtherCarSlowdown;

                    // and veer towards the side of our path-to-target that is away from the other car
                    offsetTargetPos += m_Target.right*m_AvoidPathOffset;
                }
                else
                {
                    // no need for evasive action, we can just wander across the path-to-target in a random way,
                    // which can help prevent AI from seeming too uniform and robotic in their driving
                    offsetTargetPos += m_Target.right*
                                        (Mathf.PerlinNoise(Time.time*m_LateralWanderSpeed, m_RandomPerlin)*2 - 1)*
                                        m_LateralWanderDistance;
                }

                // use different sensitivity depending on whether accelerating or braking:
                float accelBrakeSensitivity = (desiredSpeed < m_CarController.CurrentSpeed)
                                                ? m_BrakeSensitivity
                                                : m_AccelSensitivity;

                // decide the actual amount of accel/brake input to achieve desired speed.
                float accel = Mathf.Clamp((desiredSpeed - m_CarController.CurrentSpeed)*accelBrakeSensitivity, -1, 1);

                // add acceleration 'wander', which also prevents AI from seeming too uniform and robotic in their driving
                // i.e. increasing the accel wander amount can introduce jostling and bumps between AI cars in a race
                accel *= (1 - m_AccelWanderAmount) +
                            (Mathf.PerlinNoise(Time.time*m_AccelWanderSpeed, m_RandomPerlin)*m_AccelWanderAmount);

                // calculate the local-relative position of the target, to steer towards
                Vector3 localTarget = transform.InverseTransformPoint(offsetTargetPos);

                // work out the local angle towards the target
                float targetAngle = Mathf.Atan2(localTarget.x, localTarget.z)*Mathf.Rad2Deg;

                // get the amount of steering needed to aim the car towards the target
                float steer = Mathf.Clamp(targetAngle*m_SteerSensitivity, -1, 1)*Mathf.Sign(m_CarController.CurrentSpeed);

                // feed input to the car controller.
                m_CarController.Move(steer, accel, accel, 0f);

                // special state handling...
                Vector3 TargetDelta = m_Target.transform.position - transform.position;

                // if appropriate, move on to a following waypoint when we're close enough to the target.
                if ( m_StopWhenTargetReached && Math.Abs(TargetDelta.x) + Math.Abs(TargetDelta.z) < m_ReachTargetThreshold )
                {
                    // The reach test uses |dx| + |dz| and ignores height: offsets of 1 and 0.8 sum
                    // to 1.8, inside the default threshold of 2.
                    CustomVehicleWaypoint WP = m_Target.GetComponent<CustomVehicleWaypoint>();

                    // A waypoint with no following points is a dead end: it is not added to
                    // Visited and stays the target.
                    if ( WP != null && WP.nextPoints.Count > 0 )
                    {
                        // add visited waypoint
                        Visited.Add(WP);

                        // pick a random target waypoint
                        CustomVehicleWaypoint NewTarget = WP.nextPoints[UnityEngine.Random.Range(0, WP.nextPoints.Count)];

                        // A null entry in nextPoints ends this step with the target unchanged, and
                        // the random pick happens again next step.
                        if ( NewTarget == null )
                        {
                            Debug.Log("Null vehicle neighbour");
                            return;
                        }

                        // pick a random target neighbour
                        SetTarget(NewTarget.transform);

                        // Waypoints flagged ReverseToGetTo are approached with 2 seconds of
                        // reversing.
                        if ( NewTarget.ReverseToGetTo )
                        {
                            ReverseTime = Time.timeSinceLevelLoad + 2f;
                        }

                        CustomVehicleWaypoint WPScript = m_Target.GetComponent<CustomVehicleWaypoint>();

                        // The car stops only for a red light whose two walkway nodes share one
                        // traffic controller. A fleeing car runs the light.
                        if ( WPScript != null && WP != null && WPScript.ParentWalkway != null &&
                            WP.ParentWalkway != null && WP.ParentWalkway.PedestrianNode1 != null &&
                            WPScript.ParentWalkway.PedestrianNode2 != null
                            && WPScript.TrafficColour == TrafficLight.Red
                            && WP.ParentWalkway.PedestrianNode1.TrafficController == WPScript.ParentWalkway.PedestrianNode2.TrafficController && !isScared )
                        {
                            //we know they are a traffic light somewhere and need to stop
                            stoppedAtLight = true;
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Only contact with the camera's follow target counts here. Bumps between AI cars are handled
    /// in OnCollisionStay.
    /// </summary>
    public void OnCollisionEnter(Collision Col)
    {
        // check if the other car that we collided with is the player's (or another) car - if so, make the AI notice it and take evasive action
        //make scared

        if ( RtsCamera.Instance != null && Col.transform.root == RtsCamera.Instance._followTarget )
        {
            // then we collided with the player's car
            if ( transform.root == RtsCamera.Instance._followTarget ) // then this is the player's own car
                return;

            // Attack objects are switched on only on the first hit, while every hit retargets the
            // car to the rammer's root.
            if ( Attacker )
            {
                //aggro
                if ( !isAttacking )
                {
                    foreach ( GameObject obj in ActivateOnAttack )
                    {
                        obj.SetActive(true);
                    }
                }

                isAttacking = true;
                SetTarget(Col.transform.root);
            }
            else
            {
                //scared
                isScared = true;
                // Each hit restarts the full TimeScared window, measured in
                // Time.timeSinceLevelLoad.
                ScaredOffTime = Time.timeSinceLevelLoad + TimeScared;
            }
        }
    }

    private void OnDrawGizmos()
    {
        if ( m_Target != null )
            Gizmos.DrawLine(transform.position, m_Target.position);
    }

    /// <summary>
    /// Touching an AI or traffic car opens a 1 second avoidance window measured in Time.time. The
    /// window is renewed on every step of contact.
    /// </summary>
    private void OnCollisionStay(Collision col)
    {
        // detect collision against other cars, so that we can take evasive action
        if ( col.rigidbody != null )
        {
            MonoBehaviour otherCar = col.rigidbody.GetComponent<CarAIControl>();

            if ( otherCar == null )
                otherCar = col.rigidbody.GetComponent<CarTraffic>();

            if ( otherCar != null )
            {
                // we'll take evasive action for 1 second
                m_AvoidOtherCarTime = Time.time + 1;

                // but who's in front?...
                if ( Vector3.Angle(transform.forward, otherCar.transform.position - transform.position) < 90 )
                {
                    // the other ai is in front, so it is only good manners that we ought to brake...
                    m_AvoidOtherCarSlowdown = 0.5f;
                }
                else
                {
                    // we're in front! ain't slowing down for anybody...
                    m_AvoidOtherCarSlowdown = 1;
                }

                // both cars should take evasive actions by driving along an offset from their original course
                Vector3 otherCarLocalDelta = transform.InverseTransformPoint(otherCar.transform.position);
                // The offset points away from the other car. A car on the right (positive angle)
                // gives -m_LateralWanderDistance, a shift to the left along m_Target.right.
                float otherCarAngle = Mathf.Atan2(otherCarLocalDelta.x, otherCarLocalDelta.z);
                m_AvoidPathOffset = m_LateralWanderDistance*-Mathf.Sign(otherCarAngle);
            }
        }
    }

    /// <summary>
    /// Setting any target also turns driving on, so the car moves even if m_Driving was off in the
    /// Inspector.
    /// </summary>
    public void SetTarget(Transform target)
    {
        m_Target = target;
        m_Driving = true;
    }
}
