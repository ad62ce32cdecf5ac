// Stand-in for Unity's UnityEngine API (physics: queries, Rigidbody, collision messages and the fixed step): a plain engine stand-in, not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2 }

    public struct RaycastHit
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal float m_Distance;
        internal Collider m_Collider;

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }

        /// <summary>As Unity: the hit rigidbody's transform when there is one, else the collider's.</summary>
        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                if (body != null)
                    return body.transform;
                return m_Collider != null ? m_Collider.transform : null;
            }
        }
    }

    public struct ContactPoint
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal Collider m_ThisCollider;
        internal Collider m_OtherCollider;

        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public Collider thisCollider { get { return m_ThisCollider; } }
        public Collider otherCollider { get { return m_OtherCollider; } }
    }

    /// <summary>What one collider of a colliding pair is told about the other.</summary>
    public class Collision
    {
        internal Collider m_Collider;
        internal Rigidbody m_Rigidbody;
        internal Vector3 m_RelativeVelocity;
        internal ContactPoint[] m_Contacts = new ContactPoint[0];

        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Rigidbody; } }
        public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider != null ? m_Collider.gameObject : null; } }
        public Transform transform { get { return m_Rigidbody != null ? m_Rigidbody.transform : m_Collider != null ? m_Collider.transform : null; } }
        public ContactPoint[] contacts { get { return (ContactPoint[])m_Contacts.Clone(); } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static Vector3 gravity
        {
            get { return PhysicsWorld.gravity; }
            set { PhysicsWorld.gravity = value; }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return PhysicsWorld.Cast(origin, direction, maxDistance, 0f, layerMask, queryTriggerInteraction, null, null, out hit);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return PhysicsWorld.Cast(origin, direction, maxDistance, 0f, layerMask, queryTriggerInteraction, null, null, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return PhysicsWorld.Cast(ray.origin, ray.direction, maxDistance, 0f, layerMask, queryTriggerInteraction, null, null, out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var all = new List<RaycastHit>();
            RaycastHit hit;
            PhysicsWorld.Cast(origin, direction, maxDistance, 0f, layerMask, queryTriggerInteraction, all, null, out hit);
            // This stub sorts the hits nearest first. Unity's RaycastAll makes no promise about
            // the order of its results.
            all.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
            return all.ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        /// <summary>Sweeps a sphere: the colliders are grown by the radius and a ray is cast; colliders the sphere starts in are not hit.</summary>
        public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return PhysicsWorld.Cast(ray.origin, ray.direction, maxDistance, Mathf.Max(0f, radius), layerMask, queryTriggerInteraction, null, null, out hit);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return PhysicsWorld.OverlapSphere(position, radius, layerMask, queryTriggerInteraction);
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            PhysicsWorld.IgnoreCollision(collider1, collider2, ignore);
        }
    }

    public class Rigidbody : Component
    {
        const float SleepEnergy = 0.005f;
        const float SleepTime = 0.4f;

        Vector3 linearVelocity;
        Vector3 spin;
        float bodyMass = 1f;
        float linearDrag;
        float spinDrag = 0.05f;
        bool gravityOn = true;
        bool kinematic;
        bool collide = true;
        RigidbodyConstraints frozen;
        bool comSet;
        Vector3 comLocal;
        float maxSpin = 7f;
        bool asleep;
        float quietTime;
        Vector3 sleepPosition;
        Quaternion sleepRotation = Quaternion.identity;

        // Forces wait for the next fixed step: accelerations are multiplied by the step, velocity changes are added.
        Vector3 pendingAcceleration;
        Vector3 pendingVelocityChange;
        Vector3 pendingSpinAcceleration;
        Vector3 pendingSpinChange;
        bool hasMoveRotation;
        Quaternion moveRotation = Quaternion.identity;

        // Mass properties from the colliders, refreshed once per step.
        int massStep = -1;
        Vector3 autoCom;
        Vector3 inertia = new Vector3(1f / 6f, 1f / 6f, 1f / 6f);

        // Per-step state used by the world.
        internal Vector3 contactVelocity;
        internal float stepDeltaY;
        internal float stepStartY;
        internal int jointStep = -1;
        internal Vector3 targetPosition;
        internal Quaternion targetRotation;
        internal readonly List<Collider> stepColliders = new List<Collider>();

        /// <summary>
        /// This value is stored only and the step never reads it, so transforms are not
        /// interpolated between fixed steps as Unity does.
        /// </summary>
        public RigidbodyInterpolation interpolation { get; set; }
        /// <summary>
        /// This value and maxDepenetrationVelocity are stored only and nothing in the step reads
        /// them. Unity feeds both to its solver.
        /// </summary>
        public int solverIterationCount { get; set; } = 6;
        public float maxDepenetrationVelocity { get; set; } = 1e32f;
        /// <summary>
        /// This value is stored only: every pair is tested only at the poses after the move. A fast
        /// body can therefore pass through a thin collider, where Unity's continuous modes would
        /// catch the contact.
        /// </summary>
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        public Vector3 velocity
        {
            get { return linearVelocity; }
            set
            {
                linearVelocity = value;
                if (value != Vector3.zero)
                    WakeUp();
            }
        }

        public Vector3 angularVelocity
        {
            get { return spin; }
            set
            {
                spin = value;
                if (value != Vector3.zero)
                    WakeUp();
            }
        }

        public float mass
        {
            get { return bodyMass; }
            set { bodyMass = Mathf.Max(1e-7f, value); massStep = -1; }
        }

        public float drag { get { return linearDrag; } set { linearDrag = Mathf.Max(0f, value); } }
        public float angularDrag { get { return spinDrag; } set { spinDrag = Mathf.Max(0f, value); } }
        public bool useGravity { get { return gravityOn; } set { gravityOn = value; } }
        public bool detectCollisions { get { return collide; } set { collide = value; } }
        public float maxAngularVelocity { get { return maxSpin; } set { maxSpin = Mathf.Max(0f, value); } }

        public bool isKinematic
        {
            get { return kinematic; }
            set
            {
                if (kinematic && !value)
                    WakeUp();
                kinematic = value;
            }
        }

        public RigidbodyConstraints constraints { get { return frozen; } set { frozen = value; } }

        public bool freezeRotation
        {
            get { return (frozen & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set { frozen = value ? frozen | RigidbodyConstraints.FreezeRotation : frozen & ~RigidbodyConstraints.FreezeRotation; }
        }

        /// <summary>Relative to the transform's position, in its rotated (unscaled) axes; from the colliders unless set.</summary>
        public Vector3 centerOfMass
        {
            get
            {
                if (comSet)
                    return comLocal;
                RefreshMass();
                return autoCom;
            }
            set { comLocal = value; comSet = true; }
        }

        public Vector3 worldCenterOfMass
        {
            get
            {
                Transform t = transform;
                return t.position + t.rotation * centerOfMass;
            }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        // ---- forces ----
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (kinematic || !IsFinite(force))
                return;
            switch (mode)
            {
                case ForceMode.Force: pendingAcceleration += force / bodyMass; break;
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.Impulse: pendingVelocityChange += force / bodyMass; break;
                default: pendingVelocityChange += force; break;
            }
            if (force != Vector3.zero)
                WakeUp();
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.rotation * force, mode);
        }

        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddRelativeForce(new Vector3(x, y, z), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (kinematic || !IsFinite(torque))
                return;
            switch (mode)
            {
                case ForceMode.Force: pendingSpinAcceleration += InverseInertiaTimes(torque) / bodyMass; break;
                case ForceMode.Acceleration: pendingSpinAcceleration += torque; break;
                case ForceMode.Impulse: pendingSpinChange += InverseInertiaTimes(torque) / bodyMass; break;
                default: pendingSpinChange += torque; break;
            }
            if (torque != Vector3.zero)
                WakeUp();
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddTorque(new Vector3(x, y, z), mode);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.rotation * torque, mode);
        }

        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddRelativeTorque(new Vector3(x, y, z), mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        /// <summary>Unity's explosion: linear falloff from the explosion to the body's nearest collider point,
        /// full force when the radius is 0; the direction is taken from a point moved down by upwardsModifier.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            if (kinematic)
                return;
            Vector3 com = worldCenterOfMass;
            Vector3 nearest = com;
            float best = float.MaxValue;
            foreach (Collider c in GetComponentsInChildren<Collider>())
            {
                if (c.isTrigger || !ReferenceEquals(c.attachedRigidbody, this))
                    continue;
                Vector3 p = c.bounds.ClosestPoint(explosionPosition);
                float d = (p - explosionPosition).sqrMagnitude;
                if (d < best)
                {
                    best = d;
                    nearest = p;
                }
            }
            float distance = (nearest - explosionPosition).magnitude;
            float scale = 1f;
            if (explosionRadius > 0f)
            {
                if (distance > explosionRadius)
                    return;
                scale = 1f - distance / explosionRadius;
            }
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 dir = com - from;
            dir = dir.sqrMagnitude > 1e-12f ? dir.normalized : Vector3.up;
            AddForce(dir * (explosionForce * scale), mode);
        }

        public void MoveRotation(Quaternion rot)
        {
            hasMoveRotation = true;
            moveRotation = rot;
            WakeUp();
        }

        public void Sleep()
        {
            asleep = true;
            if (gameObject != null)
            {
                sleepPosition = transform.position;
                sleepRotation = transform.rotation;
            }
            linearVelocity = Vector3.zero;
            spin = Vector3.zero;
            ClearPending();
        }

        public void WakeUp()
        {
            asleep = false;
            quietTime = 0f;
        }

        public bool IsSleeping() { return asleep; }

        // ---- engine side ----
        internal bool sleeping { get { return asleep && !kinematic; } }

        /// <summary>A sleeping body whose transform was moved by a script wakes up.</summary>
        internal void WakeIfMoved()
        {
            if (!asleep)
                return;
            Transform t = transform;
            Vector3 p = t.position;
            Quaternion q = t.rotation;
            if (p.x != sleepPosition.x || p.y != sleepPosition.y || p.z != sleepPosition.z
                || q.x != sleepRotation.x || q.y != sleepRotation.y || q.z != sleepRotation.z || q.w != sleepRotation.w)
                WakeUp();
        }

        internal override void OnAddedInternal() { PhysicsWorld.Register(this); }

        internal override void OnCopied(Component source)
        {
            ClearPending();
            asleep = false;
            quietTime = 0f;
            massStep = -1;
            jointStep = -1;
            stepColliders.Clear();
            PhysicsWorld.Register(this);
        }

        internal override void OnDestroyedInternal() { PhysicsWorld.Unregister(this); }

        void ClearPending()
        {
            pendingAcceleration = Vector3.zero;
            pendingVelocityChange = Vector3.zero;
            pendingSpinAcceleration = Vector3.zero;
            pendingSpinChange = Vector3.zero;
        }

        static bool IsFinite(Vector3 v)
        {
            return !(float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z) || float.IsInfinity(v.x) || float.IsInfinity(v.y) || float.IsInfinity(v.z));
        }

        /// <summary>Box inertia (per unit mass) and centre from this body's colliders, in its rotated frame.</summary>
        void RefreshMass()
        {
            if (massStep == PhysicsWorld.stepIndex)
                return;
            List<Collider> own = stepColliders;
            if (massStep < 0 || PhysicsWorld.collectedStep != PhysicsWorld.stepIndex)
            {
                own = new List<Collider>();
                foreach (Collider c in GetComponentsInChildren<Collider>())
                    if (ReferenceEquals(c.attachedRigidbody, this))
                        own.Add(c);
            }
            massStep = PhysicsWorld.stepIndex;
            Transform t = transform;
            Quaternion inv = Quaternion.Inverse(t.rotation);
            Vector3 origin = t.position;
            bool any = false;
            var box = new Bounds();
            foreach (Collider c in own)
            {
                if (c == null || c.isTrigger || c is WheelCollider)
                    continue;
                foreach (Vector3 corner in c.Shape().Corners())
                {
                    Vector3 local = inv * (corner - origin);
                    if (!any)
                    {
                        box = new Bounds(local, Vector3.zero);
                        any = true;
                    }
                    else
                        box.Encapsulate(local);
                }
            }
            if (!any)
            {
                autoCom = Vector3.zero;
                inertia = new Vector3(1f / 6f, 1f / 6f, 1f / 6f);
                return;
            }
            autoCom = box.center;
            Vector3 s = box.size;
            inertia = new Vector3(
                Mathf.Max(1e-3f, (s.y * s.y + s.z * s.z) / 12f),
                Mathf.Max(1e-3f, (s.x * s.x + s.z * s.z) / 12f),
                Mathf.Max(1e-3f, (s.x * s.x + s.y * s.y) / 12f));
        }

        /// <summary>Inverse inertia per unit mass applied to a world vector.</summary>
        internal Vector3 InverseInertiaTimes(Vector3 v)
        {
            RefreshMass();
            Quaternion rot = transform.rotation;
            Vector3 local = Quaternion.Inverse(rot) * v;
            local = new Vector3(local.x / inertia.x, local.y / inertia.y, local.z / inertia.z);
            return rot * local;
        }

        internal Vector3 PointVelocity(Vector3 worldPoint)
        {
            return linearVelocity + Vector3.Cross(spin, worldPoint - worldCenterOfMass);
        }

        /// <summary>Mass a push along dir feels at a world point (rotation included).</summary>
        internal float EffectiveMass(Vector3 worldPoint, Vector3 dir)
        {
            Vector3 r = worldPoint - worldCenterOfMass;
            Vector3 rn = Vector3.Cross(r, dir);
            float inv = 1f / bodyMass + Vector3.Dot(rn, InverseInertiaTimes(rn) / bodyMass);
            return inv > 0f ? 1f / inv : 0f;
        }

        /// <summary>An impulse at a world point changes the velocities now (used inside the step).</summary>
        internal void ApplyImpulse(Vector3 impulse, Vector3 worldPoint)
        {
            if (kinematic)
                return;
            linearVelocity += impulse / bodyMass;
            spin += InverseInertiaTimes(Vector3.Cross(worldPoint - worldCenterOfMass, impulse)) / bodyMass;
            ApplyConstraints();
        }

        /// <summary>The impulse at a world point that changes that point's velocity by the given amount.</summary>
        internal Vector3 ImpulseFor(Vector3 worldPoint, Vector3 velocityChange)
        {
            Vector3 r = worldPoint - worldCenterOfMass;
            Vector3 c0 = PointResponse(r, Vector3.right), c1 = PointResponse(r, Vector3.up), c2 = PointResponse(r, Vector3.forward);
            var k = new Matrix4x4(new Vector4(c0.x, c0.y, c0.z, 0f), new Vector4(c1.x, c1.y, c1.z, 0f), new Vector4(c2.x, c2.y, c2.z, 0f), new Vector4(0f, 0f, 0f, 1f));
            return k.inverse.MultiplyVector(velocityChange);
        }

        Vector3 PointResponse(Vector3 r, Vector3 impulse)
        {
            return impulse / bodyMass + Vector3.Cross(InverseInertiaTimes(Vector3.Cross(r, impulse)) / bodyMass, r);
        }

        internal void SetVelocities(Vector3 v, Vector3 w)
        {
            linearVelocity = v;
            spin = w;
        }

        void ApplyConstraints()
        {
            if (frozen == RigidbodyConstraints.None)
                return;
            if ((frozen & RigidbodyConstraints.FreezePositionX) != 0) linearVelocity.x = 0f;
            if ((frozen & RigidbodyConstraints.FreezePositionY) != 0) linearVelocity.y = 0f;
            if ((frozen & RigidbodyConstraints.FreezePositionZ) != 0) linearVelocity.z = 0f;
            if ((frozen & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation)
                spin = Vector3.zero;
            else if ((frozen & RigidbodyConstraints.FreezeRotation) != 0)
            {
                Quaternion rot = transform.rotation;
                Vector3 local = Quaternion.Inverse(rot) * spin;
                if ((frozen & RigidbodyConstraints.FreezeRotationX) != 0) local.x = 0f;
                if ((frozen & RigidbodyConstraints.FreezeRotationY) != 0) local.y = 0f;
                if ((frozen & RigidbodyConstraints.FreezeRotationZ) != 0) local.z = 0f;
                spin = rot * local;
            }
        }

        /// <summary>MoveRotation takes effect at the step.</summary>
        internal void ApplyMoves(float dt)
        {
            contactVelocity = kinematic ? Vector3.zero : linearVelocity;
            Transform t = transform;
            if (hasMoveRotation)
            {
                t.rotation = moveRotation;
                hasMoveRotation = false;
            }
        }

        /// <summary>Gravity, forces, drag and constraints into the velocities.</summary>
        internal void IntegrateVelocity(float dt)
        {
            Vector3 v = linearVelocity;
            if (gravityOn)
                v += PhysicsWorld.gravity * dt;
            v += pendingAcceleration * dt + pendingVelocityChange;
            v *= 1f / (1f + linearDrag * dt);
            Vector3 w = spin + pendingSpinAcceleration * dt + pendingSpinChange;
            w *= 1f / (1f + spinDrag * dt);
            if (w.magnitude > maxSpin)
                w = w.normalized * maxSpin;
            ClearPending();
            linearVelocity = v;
            spin = w;
            ApplyConstraints();
        }

        /// <summary>The pose the body moves to with its velocities, turning about its centre of mass.</summary>
        internal void IntegratePose(float dt)
        {
            Vector3 v = linearVelocity;
            Vector3 w = spin;
            Transform t = transform;
            Vector3 pos = t.position;
            Quaternion rot = t.rotation;
            Vector3 com = pos + rot * centerOfMass;
            Quaternion turn = Quaternion.identity;
            float angle = w.magnitude * dt;
            if (angle > 1e-9f)
                turn = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, w / w.magnitude);
            targetRotation = (turn * rot).normalized;
            targetPosition = com + v * dt + turn * (pos - com);
            contactVelocity = v;
        }

        /// <summary>After contacts: put a body to sleep once it stayed nearly still for a while (joint-driven bodies stay awake).</summary>
        internal void UpdateSleep(float dt)
        {
            if (kinematic || asleep)
                return;
            if (jointStep == PhysicsWorld.stepIndex)
            {
                quietTime = 0f;
                return;
            }
            RefreshMass();
            float k = (inertia.x + inertia.y + inertia.z) / 3f;
            float energy = 0.5f * (linearVelocity.sqrMagnitude + spin.sqrMagnitude * k);
            if (energy < SleepEnergy && pendingVelocityChange == Vector3.zero && pendingAcceleration == Vector3.zero)
            {
                quietTime += dt;
                if (quietTime >= SleepTime)
                    Sleep();
            }
            else
                quietTime = 0f;
        }

        /// <summary>Resting on a support: no sinking, and friction slows sliding and spinning.</summary>
        internal void Rest(float lift, Vector3 up, bool friction, float dt, bool move = true)
        {
            if (move)
                transform.position += up * lift;
            float down = Vector3.Dot(linearVelocity, up);
            if (down < 0f)
                linearVelocity -= up * down;
            if (!friction)
                return;
            float slow = 0.6f * PhysicsWorld.gravity.magnitude * dt;
            Vector3 along = linearVelocity - up * Vector3.Dot(linearVelocity, up);
            float speed = along.magnitude;
            if (speed > 0f)
                linearVelocity -= along * (Mathf.Min(speed, slow) / speed);
            float size = Mathf.Max(0.25f, Mathf.Sqrt(inertia.x + inertia.y + inertia.z));
            spin *= Mathf.Max(0f, 1f - slow / size);
        }
    }

    /// <summary>The physics scene: registered colliders, bodies and joints, queries and the fixed step.</summary>
    internal static class PhysicsWorld
    {
        internal static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);
        internal static Vector3 gravity = DefaultGravity;
        internal static bool queriesHitTriggers = true;
        internal static int stepIndex = 1;
        internal static int collectedStep;

        internal static readonly List<Collider> colliders = new List<Collider>();
        static readonly HashSet<Collider> colliderSet = new HashSet<Collider>(ReferenceEqualityComparer.Instance);
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly HashSet<Rigidbody> bodySet = new HashSet<Rigidbody>(ReferenceEqualityComparer.Instance);
        internal static readonly List<Joint> joints = new List<Joint>();
        static readonly HashSet<Joint> jointSet = new HashSet<Joint>(ReferenceEqualityComparer.Instance);

        static readonly HashSet<long> ignored = new HashSet<long>();
        internal static readonly HashSet<long> jointedPairs = new HashSet<long>();
        static readonly Dictionary<long, Pair> pairs = new Dictionary<long, Pair>();

        sealed class Pair
        {
            public Collider a;
            public Collider b;
            public bool trigger;
            public int seen;
        }

        sealed class Entry
        {
            public Collider collider;
            public Rigidbody body;
            public PhysicsShape shape;
            public Vector3 min;
            public Vector3 max;
            public bool trigger;
            public bool controller;
            public bool wheel;
            public int mark;
        }

        struct Message
        {
            public int phase; // 0 enter, 1 stay, 2 exit
            public bool trigger;
            public Collider a;
            public Collider b;
            public Rigidbody bodyA;
            public Rigidbody bodyB;
            public Vector3 velocityA;
            public Vector3 velocityB;
            public bool hasContact;
            public Vector3 point;
            public Vector3 normal; // from b to a
        }

        static PhysicsWorld()
        {
            World.PhysicsStep += Step;
            World.Reset += Clear;
        }

        static void Clear()
        {
            gravity = DefaultGravity;
            queriesHitTriggers = true;
            colliders.Clear();
            colliderSet.Clear();
            bodies.Clear();
            bodySet.Clear();
            joints.Clear();
            jointSet.Clear();
            ignored.Clear();
            jointedPairs.Clear();
            Joint.heldTo.Clear();
            pairs.Clear();
            stepIndex++;
        }

        // ---- registry ----
        internal static void Register(Collider c) { if (colliderSet.Add(c)) colliders.Add(c); }
        internal static void Unregister(Collider c) { if (colliderSet.Remove(c)) colliders.RemoveAll(x => ReferenceEquals(x, c)); }
        internal static void Register(Rigidbody b) { if (bodySet.Add(b)) bodies.Add(b); }
        internal static void Unregister(Rigidbody b) { if (bodySet.Remove(b)) bodies.RemoveAll(x => ReferenceEquals(x, b)); }
        internal static void Register(Joint j) { if (jointSet.Add(j)) joints.Add(j); }
        internal static void Unregister(Joint j) { if (jointSet.Remove(j)) joints.RemoveAll(x => ReferenceEquals(x, j)); }

        internal static bool Live(Component c)
        {
            if (ReferenceEquals(c, null) || c.destroyed)
                return false;
            GameObject go = c.gameObject;
            return !ReferenceEquals(go, null) && GoLive(go);
        }

        static bool GoLive(GameObject go)
        {
            return !go.destroyed && !go.isPrefab && !go.pending && go.activeInHierarchy;
        }

        internal static bool LiveCollider(Collider c) { return Live(c) && c.enabled; }

        /// <summary>The nearest Rigidbody (not destroyed) on the component's object or its parents.</summary>
        internal static Rigidbody BodyOf(Component c)
        {
            if (ReferenceEquals(c, null) || ReferenceEquals(c.gameObject, null))
                return null;
            for (Transform t = c.transform; !ReferenceEquals(t, null); t = t.parent)
            {
                if (t.destroyed)
                    break;
                foreach (Component comp in t.gameObject.components)
                    if (comp is Rigidbody rb && !rb.destroyed)
                        return rb;
            }
            return null;
        }

        internal static long Key(Object x, Object y)
        {
            long a = x.GetInstanceID(), b = y.GetInstanceID();
            if (a > b)
            {
                long s = a;
                a = b;
                b = s;
            }
            return (a << 32) ^ (b & 0xffffffffL);
        }

        internal static void IgnoreCollision(Collider a, Collider b, bool ignore)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return;
            if (ignore)
                ignored.Add(Key(a, b));
            else
                ignored.Remove(Key(a, b));
        }

        internal static bool IsIgnored(Collider a, Collider b) { return ignored.Contains(Key(a, b)); }

        // ---- queries ----
        internal static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, float radius, int layerMask, QueryTriggerInteraction query,
            List<RaycastHit> all, Func<Collider, bool> skip, out RaycastHit nearest)
        {
            nearest = default(RaycastHit);
            float length = direction.magnitude;
            if (!(length > 1e-12f) || float.IsInfinity(length) || !(maxDistance >= 0f))
                return false;
            Vector3 dir = direction / length;
            bool triggers = query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            bool found = false;
            float best = float.MaxValue;
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider c = colliders[i];
                if (!LiveCollider(c) || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !triggers))
                    continue;
                if (skip != null && skip(c))
                    continue;
                PhysicsShape shape = c.Shape();
                float t;
                Vector3 n;
                if (!shape.Raycast(origin, dir, maxDistance, radius, out t, out n))
                    continue;
                var hit = new RaycastHit { m_Collider = c, m_Distance = t, m_Normal = n, m_Point = origin + dir * t - n * radius };
                if (all != null)
                    all.Add(hit);
                if (t < best)
                {
                    best = t;
                    nearest = hit;
                    found = true;
                }
            }
            return found;
        }

        internal static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction query)
        {
            bool triggers = query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            var found = new List<Collider>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider c = colliders[i];
                if (!LiveCollider(c) || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !triggers))
                    continue;
                if (c.Shape().OverlapsSphere(position, radius))
                    found.Add(c);
            }
            return found.ToArray();
        }

        // ---- the fixed step ----
        static int Depth(Transform t)
        {
            int d = 0;
            for (Transform p = t.parent; !ReferenceEquals(p, null); p = p.parent)
                d++;
            return d;
        }

        static void Step(float dt)
        {
            if (!(dt > 0f))
                return;
            stepIndex++;

            // Which colliders belong to which body this step.
            var live = new List<Rigidbody>();
            foreach (Rigidbody b in bodies.ToArray())
                if (Live(b))
                {
                    b.stepColliders.Clear();
                    live.Add(b);
                }
            var liveColliders = new List<Collider>();
            foreach (Collider c in colliders)
                if (LiveCollider(c))
                {
                    Rigidbody b = BodyOf(c);
                    c.stepBody = b;
                    liveColliders.Add(c);
                    if (!ReferenceEquals(b, null))
                        b.stepColliders.Add(c);
                }
            collectedStep = stepIndex;

            // Moves, then integration; poses are set parents first so nested bodies end where they should.
            foreach (Rigidbody b in live)
            {
                b.WakeIfMoved();
                b.ApplyMoves(dt);
            }
            Joint.BindJoints();
            var moving = new List<KeyValuePair<int, Rigidbody>>();
            foreach (Rigidbody b in live)
            {
                b.stepStartY = b.transform.position.y;
                if (b.isKinematic || b.sleeping)
                    continue;
                b.IntegrateVelocity(dt);
                moving.Add(new KeyValuePair<int, Rigidbody>(Depth(b.transform), b));
            }
            Joint.SolveVelocities(dt);
            moving.RemoveAll(m => !Live(m.Value) || m.Value.isKinematic);
            foreach (KeyValuePair<int, Rigidbody> m in moving)
                m.Value.IntegratePose(dt);
            moving.Sort((x, y) => x.Key.CompareTo(y.Key));
            foreach (KeyValuePair<int, Rigidbody> m in moving)
            {
                Transform t = m.Value.transform;
                t.position = m.Value.targetPosition;
                t.rotation = m.Value.targetRotation;
            }

            WheelCollider.StepWheels(dt);
            Joint.ProjectPoses();
            foreach (Rigidbody b in live)
                if (Live(b))
                    b.stepDeltaY = b.transform.position.y - b.stepStartY;

            // Colliders with their shapes after the moves.
            var entries = new List<Entry>(liveColliders.Count);
            foreach (Collider c in liveColliders)
            {
                if (c.destroyed || !c.enabled)
                    continue;
                Rigidbody body = c.stepBody;
                if (!ReferenceEquals(body, null) && body.destroyed)
                    body = BodyOf(c);
                PhysicsShape shape = c.Shape();
                Vector3 min, max;
                shape.MinMax(out min, out max);
                entries.Add(new Entry
                {
                    collider = c,
                    body = body,
                    shape = shape,
                    min = min,
                    max = max,
                    trigger = c.isTrigger,
                    controller = c is CharacterController,
                    wheel = c is WheelCollider
                });
            }
            // Static colliders go in a grid on x/z; bodies and controllers sweep along x among themselves and
            // look up the statics in the cells they cover.
            var messages = new List<Message>();
            var rests = new List<KeyValuePair<Entry, Entry>>();
            var movers = new List<Entry>();
            var statics = new List<Entry>();
            var grid = new Dictionary<long, List<Entry>>();
            var big = new List<Entry>();
            foreach (Entry e in entries)
            {
                if (e.wheel)
                    continue;
                if (!ReferenceEquals(e.body, null) || e.controller)
                {
                    movers.Add(e);
                    continue;
                }
                statics.Add(e);
                int x0 = Cell(e.min.x), x1 = Cell(e.max.x), z0 = Cell(e.min.z), z1 = Cell(e.max.z);
                if ((long)(x1 - x0 + 1) * (z1 - z0 + 1) > 64)
                {
                    big.Add(e);
                    continue;
                }
                for (int x = x0; x <= x1; x++)
                    for (int z = z0; z <= z1; z++)
                    {
                        long cell = ((long)x << 32) ^ (uint)z;
                        List<Entry> list;
                        if (!grid.TryGetValue(cell, out list))
                        {
                            list = new List<Entry>();
                            grid[cell] = list;
                        }
                        list.Add(e);
                    }
            }
            movers.Sort((x, y) => x.min.x.CompareTo(y.min.x));
            int mark = 0;
            for (int i = 0; i < movers.Count; i++)
            {
                Entry a = movers[i];
                for (int j = i + 1; j < movers.Count && movers[j].min.x <= a.max.x; j++)
                    Test(a, movers[j], messages, rests);
                mark++;
                int x0 = Cell(a.min.x), x1 = Cell(a.max.x), z0 = Cell(a.min.z), z1 = Cell(a.max.z);
                if ((long)(x1 - x0 + 1) * (z1 - z0 + 1) > 256)
                {
                    foreach (Entry st in statics)
                        Test(a, st, messages, rests);
                    continue;
                }
                for (int x = x0; x <= x1; x++)
                    for (int z = z0; z <= z1; z++)
                    {
                        List<Entry> list;
                        if (!grid.TryGetValue(((long)x << 32) ^ (uint)z, out list))
                            continue;
                        foreach (Entry st in list)
                            if (st.mark != mark)
                            {
                                st.mark = mark;
                                Test(a, st, messages, rests);
                            }
                    }
                foreach (Entry st in big)
                    Test(a, st, messages, rests);
            }

            // Pairs that ended; pairs whose bodies all sleep keep their state quietly.
            var ended = new List<long>();
            foreach (KeyValuePair<long, Pair> kv in pairs)
            {
                Pair p = kv.Value;
                if (p.seen == stepIndex)
                    continue;
                if (LiveCollider(p.a) && LiveCollider(p.b) && !Awake(p.a) && !Awake(p.b) && (Asleep(p.a) || Asleep(p.b)))
                    continue;
                ended.Add(kv.Key);
                messages.Add(ExitMessage(p));
            }
            foreach (long k in ended)
                pairs.Remove(k);

            // This is the only correction the step makes to overlaps: dynamic bodies are lifted
            // onto static or kinematic supports below them. Two dynamic bodies, or a body pressing
            // in from the side, are never pushed apart and nothing bounces, unlike Unity's solver.
            Resolve(rests, dt);

            foreach (Rigidbody b in live)
                if (Live(b))
                    b.UpdateSleep(dt);

            foreach (Message m in messages)
                Dispatch(m);
        }

        const float CellSize = 8f;

        static int Cell(float v)
        {
            float c = v / CellSize;
            if (!(c > -1e6f))
                return -1000000;
            if (!(c < 1e6f))
                return 1000000;
            return (int)Math.Floor(c);
        }

        /// <summary>One possible pair: when it counts and the shapes overlap, its Enter or Stay message.</summary>
        static void Test(Entry a, Entry b, List<Message> messages, List<KeyValuePair<Entry, Entry>> rests)
        {
            bool trigger;
            if (a.max.x < b.min.x || b.max.x < a.min.x || !Candidate(a, b, out trigger) || !PhysicsShape.Overlap(a.shape, b.shape))
                return;
            Entry first = a, second = b;
            if (a.collider.GetInstanceID() > b.collider.GetInstanceID())
            {
                first = b;
                second = a;
            }
            long key = Key(first.collider, second.collider);
            Pair pair;
            if (pairs.TryGetValue(key, out pair) && pair.trigger != trigger)
            {
                messages.Add(ExitMessage(pair));
                pairs.Remove(key);
                pair = null;
            }
            int phase = 1;
            if (pair == null)
            {
                pair = new Pair { a = first.collider, b = second.collider, trigger = trigger };
                pairs[key] = pair;
                phase = 0;
            }
            pair.seen = stepIndex;
            messages.Add(ContactMessage(phase, trigger, first, second));
            if (!trigger)
                rests.Add(new KeyValuePair<Entry, Entry>(first, second));
        }

        static bool Awake(Collider c)
        {
            if (c is CharacterController)
                return true;
            Rigidbody b = BodyOf(c);
            return b != null && !b.sleeping;
        }

        static bool Asleep(Collider c)
        {
            Rigidbody b = BodyOf(c);
            return b != null && b.sleeping;
        }

        static bool Candidate(Entry a, Entry b, out bool trigger)
        {
            trigger = a.trigger || b.trigger;
            Rigidbody ra = a.body, rb = b.body;
            bool hasA = !ReferenceEquals(ra, null), hasB = !ReferenceEquals(rb, null);
            if (!hasA && !hasB && !a.controller && !b.controller)
                return false;
            if (a.wheel || b.wheel)
                return false;
            if (a.max.y < b.min.y || b.max.y < a.min.y || a.max.z < b.min.z || b.max.z < a.min.z)
                return false;
            if (hasA && ReferenceEquals(ra, rb))
                return false;
            if ((hasA && !ra.detectCollisions) || (hasB && !rb.detectCollisions))
                return false;
            bool awakeA = a.controller || (hasA && !ra.sleeping);
            bool awakeB = b.controller || (hasB && !rb.sleeping);
            if (!awakeA && !awakeB)
                return false;
            // Trigger messages need a Rigidbody (kinematic or not) or a CharacterController on one side (checked
            // above); collision messages need a non-kinematic Rigidbody on one side, as in Unity.
            if (!trigger && !(hasA && !ra.isKinematic) && !(hasB && !rb.isKinematic))
                return false;
            if (ignored.Count > 0 && ignored.Contains(Key(a.collider, b.collider)))
                return false;
            if (hasA && hasB && jointedPairs.Count > 0 && jointedPairs.Contains(Key(ra, rb)))
                return false;
            return true;
        }

        static Message ContactMessage(int phase, bool trigger, Entry a, Entry b)
        {
            var m = new Message
            {
                phase = phase,
                trigger = trigger,
                a = a.collider,
                b = b.collider,
                bodyA = a.body,
                bodyB = b.body,
                velocityA = VelocityOf(a.collider, a.body),
                velocityB = VelocityOf(b.collider, b.body),
                hasContact = !trigger
            };
            if (trigger)
                return m;
            // The point: the middle of the region where the two boxes overlap (under a body standing on the
            // ground, at its feet).
            Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max);
            m.point = (lo + hi) * 0.5f;
            Vector3 n = Vector3.zero;
            if (a.shape.sphere)
                n = a.shape.center - b.shape.ClosestPoint(a.shape.center);
            else if (b.shape.sphere)
                n = a.shape.ClosestPoint(b.shape.center) - b.shape.center;
            if (n.sqrMagnitude < 1e-10f)
            {
                // Along the axis of least overlap, pointing from b to a.
                Vector3 size = hi - lo;
                Vector3 d = a.shape.center - b.shape.center;
                if (size.x <= size.y && size.x <= size.z)
                    n = new Vector3(d.x >= 0f ? 1f : -1f, 0f, 0f);
                else if (size.y <= size.z)
                    n = new Vector3(0f, d.y >= 0f ? 1f : -1f, 0f);
                else
                    n = new Vector3(0f, 0f, d.z >= 0f ? 1f : -1f);
            }
            m.normal = n.normalized;
            return m;
        }

        static Message ExitMessage(Pair p)
        {
            Rigidbody ba = BodyOf(p.a), bb = BodyOf(p.b);
            if (ba != null && ba.sleeping)
                ba.WakeUp();
            if (bb != null && bb.sleeping)
                bb.WakeUp();
            return new Message
            {
                phase = 2,
                trigger = p.trigger,
                a = p.a,
                b = p.b,
                bodyA = ba,
                bodyB = bb,
                velocityA = VelocityOf(p.a, ba),
                velocityB = VelocityOf(p.b, bb)
            };
        }

        static Vector3 VelocityOf(Collider c, Rigidbody body)
        {
            if (body != null)
                return body.contactVelocity;
            var controller = c as CharacterController;
            return controller != null ? controller.velocity : Vector3.zero;
        }

        /// <summary>A non-kinematic body sinking into a static or kinematic collider from above is set on top of it,
        /// together with the bodies held rigidly to it by joints.</summary>
        static void Resolve(List<KeyValuePair<Entry, Entry>> rests, float dt)
        {
            var lifts = new Dictionary<Rigidbody, float>(ReferenceEqualityComparer.Instance);
            var groups = new Dictionary<Rigidbody, List<Rigidbody>>(ReferenceEqualityComparer.Instance);
            foreach (Rigidbody held in Joint.heldTo.Keys)
            {
                Rigidbody root = Joint.Root(held);
                List<Rigidbody> members;
                if (!groups.TryGetValue(root, out members))
                {
                    members = new List<Rigidbody> { root };
                    groups[root] = members;
                }
                members.Add(held);
            }
            foreach (KeyValuePair<Entry, Entry> kv in rests)
            {
                Entry d = kv.Key, s = kv.Value;
                if (!IsDynamic(d) || !IsSupport(s))
                {
                    d = kv.Value;
                    s = kv.Key;
                    if (!IsDynamic(d) || !IsSupport(s))
                        continue;
                }
                float surface;
                if (!SurfaceHeight(s, d.shape.center, out surface))
                    continue;
                float bottom = d.min.y;
                if (bottom >= surface)
                    continue;
                float previousBottom = bottom - d.body.stepDeltaY;
                if (previousBottom < surface - 0.05f && d.shape.center.y < surface)
                    continue;
                float lift = surface - bottom;
                Rigidbody group = Joint.Root(d.body);
                float old;
                if (!lifts.TryGetValue(group, out old) || lift > old)
                    lifts[group] = lift;
            }
            foreach (KeyValuePair<Rigidbody, float> kv in lifts)
            {
                List<Rigidbody> members;
                if (!groups.TryGetValue(kv.Key, out members))
                    members = new List<Rigidbody> { kv.Key };
                var moved = new HashSet<Transform>(ReferenceEqualityComparer.Instance);
                foreach (Rigidbody m in members)
                    moved.Add(m.transform);
                foreach (Rigidbody m in members)
                {
                    if (!Live(m))
                        continue;
                    bool carried = false;
                    for (Transform p = m.transform.parent; !ReferenceEquals(p, null) && !carried; p = p.parent)
                        carried = moved.Contains(p);
                    m.Rest(kv.Value, Vector3.up, true, dt, !carried);
                }
            }
        }

        static bool IsDynamic(Entry e)
        {
            return e.body != null && !e.body.isKinematic && !e.body.sleeping && !e.trigger && !e.wheel && !e.controller;
        }

        static bool IsSupport(Entry e)
        {
            return !e.trigger && !e.controller && !e.wheel && (e.body == null || e.body.isKinematic);
        }

        /// <summary>Height of the support's top surface on the vertical through its point nearest to p.</summary>
        static bool SurfaceHeight(Entry support, Vector3 p, out float surface)
        {
            Vector3 q = support.shape.ClosestPoint(p);
            float top = support.max.y + 1f;
            var origin = new Vector3(q.x, top, q.z);
            float t;
            Vector3 n;
            if (support.shape.Raycast(origin, Vector3.down, support.max.y - support.min.y + 2f, 0f, out t, out n))
            {
                surface = top - t;
                return true;
            }
            surface = 0f;
            return false;
        }

        static void Dispatch(Message m)
        {
            string name = (m.trigger ? "OnTrigger" : "OnCollision") + (m.phase == 0 ? "Enter" : m.phase == 1 ? "Stay" : "Exit");
            if (m.trigger)
            {
                Send(m.a, m.bodyA, name, m.b);
                Send(m.b, m.bodyB, name, m.a);
                return;
            }
            Send(m.a, m.bodyA, name, MakeCollision(m, true));
            Send(m.b, m.bodyB, name, MakeCollision(m, false));
        }

        static Collision MakeCollision(Message m, bool forA)
        {
            Collider self = forA ? m.a : m.b, other = forA ? m.b : m.a;
            var c = new Collision
            {
                m_Collider = other,
                m_Rigidbody = forA ? m.bodyB : m.bodyA,
                m_RelativeVelocity = forA ? m.velocityB - m.velocityA : m.velocityA - m.velocityB
            };
            // A collision gets at most one contact point here, placed at the middle of the overlap
            // of the two bounds. Unity reports the contact points its solver found.
            if (m.hasContact)
                c.m_Contacts = new[]
                {
                    new ContactPoint { m_Point = m.point, m_Normal = forA ? m.normal : -m.normal, m_ThisCollider = self, m_OtherCollider = other }
                };
            return c;
        }

        /// <summary>A trigger message to the collider's object and, when it is another object, its Rigidbody's
        /// object; a collision message, as in Unity, only to the Rigidbody's object when there is one.</summary>
        static void Send(Collider self, Rigidbody body, string name, object arg)
        {
            if (ReferenceEquals(self, null) || self.destroyed)
                return;
            GameObject go = self.gameObject;
            if (!ReferenceEquals(go, null) && GoLive(go) && (body == null || ReferenceEquals(body.gameObject, go) || !(arg is Collision)))
                go.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
            if (body != null && !ReferenceEquals(body.gameObject, go) && GoLive(body.gameObject))
                body.gameObject.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
