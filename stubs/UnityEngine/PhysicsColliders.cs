// Stand-in for Unity's UnityEngine API (physics: colliders, wheels, terrain, CharacterController): a plain engine stand-in, not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    /// <summary>A collider's world shape: an oriented box, or a sphere.</summary>
    internal struct PhysicsShape
    {
        public bool sphere;
        public Vector3 center;
        public Vector3 ax;
        public Vector3 ay;
        public Vector3 az;
        public Vector3 ext;
        public float radius;

        public static PhysicsShape Sphere(Vector3 center, float radius)
        {
            return new PhysicsShape { sphere = true, center = center, radius = Mathf.Abs(radius), ax = Vector3.right, ay = Vector3.up, az = Vector3.forward };
        }

        public static PhysicsShape WorldBox(Vector3 center, Vector3 halfSize)
        {
            return new PhysicsShape { center = center, ax = Vector3.right, ay = Vector3.up, az = Vector3.forward, ext = Abs(halfSize) };
        }

        /// <summary>A local box (centre, half size) carried into the world by a transform matrix.</summary>
        public static PhysicsShape Box(Matrix4x4 m, Vector3 localCenter, Vector3 halfSize)
        {
            var s = new PhysicsShape { center = m.MultiplyPoint3x4(localCenter) };
            float lx, ly, lz;
            s.ax = Axis(m.MultiplyVector(Vector3.right), Vector3.right, out lx);
            s.ay = Axis(m.MultiplyVector(Vector3.up), Vector3.up, out ly);
            s.az = Axis(m.MultiplyVector(Vector3.forward), Vector3.forward, out lz);
            s.ext = new Vector3(Mathf.Abs(halfSize.x) * lx, Mathf.Abs(halfSize.y) * ly, Mathf.Abs(halfSize.z) * lz);
            return s;
        }

        static Vector3 Axis(Vector3 column, Vector3 fallback, out float length)
        {
            length = column.magnitude;
            return length > 1e-9f ? column / length : fallback;
        }

        static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }

        public void MinMax(out Vector3 min, out Vector3 max)
        {
            Vector3 half = sphere ? new Vector3(radius, radius, radius) : Abs(ax) * ext.x + Abs(ay) * ext.y + Abs(az) * ext.z;
            min = center - half;
            max = center + half;
        }

        public Bounds Aabb()
        {
            if (sphere)
                return new Bounds(center, Vector3.one * (2f * radius));
            Vector3 half = Abs(ax) * ext.x + Abs(ay) * ext.y + Abs(az) * ext.z;
            return new Bounds(center, half * 2f);
        }

        public IEnumerable<Vector3> Corners()
        {
            if (sphere)
            {
                Vector3 r = Vector3.one * radius;
                for (int i = 0; i < 8; i++)
                    yield return center + Vector3.Scale(r, new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f));
                yield break;
            }
            for (int i = 0; i < 8; i++)
                yield return center + ax * ((i & 1) == 0 ? -ext.x : ext.x) + ay * ((i & 2) == 0 ? -ext.y : ext.y) + az * ((i & 4) == 0 ? -ext.z : ext.z);
        }

        public Vector3 ClosestPoint(Vector3 p)
        {
            if (sphere)
            {
                Vector3 d = p - center;
                return d.magnitude <= radius ? p : center + d.normalized * radius;
            }
            Vector3 rel = p - center;
            float x = Mathf.Clamp(Vector3.Dot(rel, ax), -ext.x, ext.x);
            float y = Mathf.Clamp(Vector3.Dot(rel, ay), -ext.y, ext.y);
            float z = Mathf.Clamp(Vector3.Dot(rel, az), -ext.z, ext.z);
            return center + ax * x + ay * y + az * z;
        }

        public bool OverlapsSphere(Vector3 c, float r)
        {
            if (sphere)
                return (c - center).sqrMagnitude <= (r + radius) * (r + radius);
            return (ClosestPoint(c) - c).sqrMagnitude <= r * r;
        }

        /// <summary>Ray (unit direction) against the shape grown by inflate; a ray starting inside does not hit, as in Unity.</summary>
        public bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, float inflate, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            if (sphere)
            {
                float R = radius + inflate;
                Vector3 oc = origin - center;
                float c = oc.sqrMagnitude - R * R;
                if (c < 0f)
                    return false;
                float b = Vector3.Dot(oc, dir);
                float disc = b * b - c;
                if (disc < 0f)
                    return false;
                float t = -b - Mathf.Sqrt(disc);
                if (t < 0f || t > maxDistance)
                    return false;
                distance = t;
                Vector3 n = origin + dir * t - center;
                normal = n.sqrMagnitude > 1e-12f ? n.normalized : -dir;
                return true;
            }
            Vector3 rel = origin - center;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int hitAxis = -1;
            float hitSign = 1f;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = i == 0 ? ax : i == 1 ? ay : az;
                float e = (i == 0 ? ext.x : i == 1 ? ext.y : ext.z) + inflate;
                float o = Vector3.Dot(rel, axis);
                float d = Vector3.Dot(dir, axis);
                if (Mathf.Abs(d) < 1e-9f)
                {
                    if (o < -e || o > e)
                        return false;
                    continue;
                }
                float t1 = (-e - o) / d, t2 = (e - o) / d;
                float sign = -1f;
                if (t1 > t2)
                {
                    float s = t1;
                    t1 = t2;
                    t2 = s;
                    sign = 1f;
                }
                if (t1 > tmin)
                {
                    tmin = t1;
                    hitAxis = i;
                    hitSign = sign;
                }
                if (t2 < tmax)
                    tmax = t2;
                if (tmin > tmax)
                    return false;
            }
            if (hitAxis < 0 || tmin < 0f || tmin > maxDistance)
                return false;
            distance = tmin;
            normal = (hitAxis == 0 ? ax : hitAxis == 1 ? ay : az) * hitSign;
            return true;
        }

        public static bool Overlap(PhysicsShape a, PhysicsShape b)
        {
            if (a.sphere && b.sphere)
                return (a.center - b.center).sqrMagnitude <= (a.radius + b.radius) * (a.radius + b.radius);
            if (a.sphere)
                return b.OverlapsSphere(a.center, a.radius);
            if (b.sphere)
                return a.OverlapsSphere(b.center, b.radius);
            return BoxBox(a, b);
        }

        /// <summary>Separating-axis test of two oriented boxes (15 axes).</summary>
        static bool BoxBox(PhysicsShape a, PhysicsShape b)
        {
            Span<Vector3> A = stackalloc Vector3[3];
            Span<Vector3> B = stackalloc Vector3[3];
            Span<float> ea = stackalloc float[3];
            Span<float> eb = stackalloc float[3];
            A[0] = a.ax; A[1] = a.ay; A[2] = a.az;
            B[0] = b.ax; B[1] = b.ay; B[2] = b.az;
            ea[0] = a.ext.x; ea[1] = a.ext.y; ea[2] = a.ext.z;
            eb[0] = b.ext.x; eb[1] = b.ext.y; eb[2] = b.ext.z;
            Span<float> R = stackalloc float[9];
            Span<float> AR = stackalloc float[9];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    R[i * 3 + j] = Vector3.Dot(A[i], B[j]);
                    AR[i * 3 + j] = Mathf.Abs(R[i * 3 + j]) + 1e-6f;
                }
            Vector3 tv = b.center - a.center;
            Span<float> t = stackalloc float[3];
            t[0] = Vector3.Dot(tv, A[0]);
            t[1] = Vector3.Dot(tv, A[1]);
            t[2] = Vector3.Dot(tv, A[2]);
            for (int i = 0; i < 3; i++)
                if (Mathf.Abs(t[i]) > ea[i] + eb[0] * AR[i * 3 + 0] + eb[1] * AR[i * 3 + 1] + eb[2] * AR[i * 3 + 2])
                    return false;
            for (int j = 0; j < 3; j++)
                if (Mathf.Abs(t[0] * R[0 * 3 + j] + t[1] * R[1 * 3 + j] + t[2] * R[2 * 3 + j]) > ea[0] * AR[0 * 3 + j] + ea[1] * AR[1 * 3 + j] + ea[2] * AR[2 * 3 + j] + eb[j])
                    return false;
            for (int i = 0; i < 3; i++)
            {
                int i1 = (i + 1) % 3, i2 = (i + 2) % 3;
                for (int j = 0; j < 3; j++)
                {
                    int j1 = (j + 1) % 3, j2 = (j + 2) % 3;
                    float ra = ea[i1] * AR[i2 * 3 + j] + ea[i2] * AR[i1 * 3 + j];
                    float rb = eb[j1] * AR[i * 3 + j2] + eb[j2] * AR[i * 3 + j1];
                    if (Mathf.Abs(t[i2] * R[i1 * 3 + j] - t[i1] * R[i2 * 3 + j]) > ra + rb)
                        return false;
                }
            }
            return true;
        }
    }

    public class Collider : Component
    {
        bool colliderEnabled = true;
        bool trigger;

        public bool enabled { get { return colliderEnabled; } set { colliderEnabled = value; } }
        public bool isTrigger { get { return trigger; } set { trigger = value; } }

        /// <summary>The nearest Rigidbody on this object or its parents.</summary>
        public Rigidbody attachedRigidbody { get { return PhysicsWorld.BodyOf(this); } }

        /// <summary>World axis-aligned bounds of the collider's shape under its transform.</summary>
        public Bounds bounds { get { return Shape().Aabb(); } }

        internal virtual PhysicsShape GetShape()
        {
            return PhysicsShape.Box(transform.localToWorldMatrix, Vector3.zero, Vector3.one * 0.5f);
        }

        // The world shape is kept until the collider's own settings (shapeVersion) or a local pose on its
        // transform chain change.
        internal Rigidbody stepBody;
        internal int shapeVersion;
        int cachedVersion = -1;
        PhysicsShape cachedShape;
        Transform[] chain = new Transform[0];
        Vector3[] chainPosition = new Vector3[0];
        Quaternion[] chainRotation = new Quaternion[0];
        Vector3[] chainScale = new Vector3[0];

        internal virtual bool CacheShape { get { return true; } }

        internal PhysicsShape Shape()
        {
            if (!CacheShape)
                return GetShape();
            if (cachedVersion == shapeVersion && ChainUnchanged())
                return cachedShape;
            cachedShape = GetShape();
            cachedVersion = shapeVersion;
            int depth = 0;
            for (Transform t = transform; !ReferenceEquals(t, null); t = t.parent)
                depth++;
            if (chain.Length != depth)
            {
                chain = new Transform[depth];
                chainPosition = new Vector3[depth];
                chainRotation = new Quaternion[depth];
                chainScale = new Vector3[depth];
            }
            int i = 0;
            for (Transform t = transform; !ReferenceEquals(t, null); t = t.parent, i++)
            {
                chain[i] = t;
                chainPosition[i] = t.localPosition;
                chainRotation[i] = t.localRotation;
                chainScale[i] = t.localScale;
            }
            return cachedShape;
        }

        bool ChainUnchanged()
        {
            int i = 0;
            for (Transform t = transform; !ReferenceEquals(t, null); t = t.parent, i++)
            {
                if (i >= chain.Length || !ReferenceEquals(chain[i], t))
                    return false;
                Vector3 p = t.localPosition, s = t.localScale;
                Quaternion q = t.localRotation;
                Vector3 cp = chainPosition[i], cs = chainScale[i];
                Quaternion cq = chainRotation[i];
                if (p.x != cp.x || p.y != cp.y || p.z != cp.z || s.x != cs.x || s.y != cs.y || s.z != cs.z
                    || q.x != cq.x || q.y != cq.y || q.z != cq.z || q.w != cq.w)
                    return false;
            }
            return i == chain.Length;
        }

        internal override void OnAddedInternal() { PhysicsWorld.Register(this); }

        internal override void OnCopied(Component source)
        {
            cachedVersion = -1;
            PhysicsWorld.Register(this);
        }
        internal override void OnDestroyedInternal() { PhysicsWorld.Unregister(this); }
    }

    public class BoxCollider : Collider
    {
        Vector3 boxCenter;
        Vector3 boxSize = Vector3.one;

        public Vector3 center { get { return boxCenter; } set { boxCenter = value; shapeVersion++; } }
        public Vector3 size { get { return boxSize; } set { boxSize = value; shapeVersion++; } }

        internal override PhysicsShape GetShape()
        {
            return PhysicsShape.Box(transform.localToWorldMatrix, boxCenter, boxSize * 0.5f);
        }
    }

    public class SphereCollider : Collider
    {
        float sphereRadius = 0.5f;
        public float radius { get { return sphereRadius; } set { sphereRadius = value; shapeVersion++; } }

        /// <summary>
        /// The sphere is always centred on the transform's position, because this stub has no
        /// center offset; Unity's SphereCollider has a center property that shifts it in local
        /// space.
        /// </summary>
        internal override PhysicsShape GetShape()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            float scale = Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return PhysicsShape.Sphere(t.position, sphereRadius * scale);
        }
    }

    /// <summary>Tested as the box around the capsule.</summary>
    public class CapsuleCollider : Collider
    {
        Vector3 capsuleCenter;
        float capsuleRadius = 0.5f;
        float capsuleHeight = 2f;
        int capsuleDirection = 1;

        public Vector3 center { get { return capsuleCenter; } set { capsuleCenter = value; shapeVersion++; } }
        public float radius { get { return capsuleRadius; } set { capsuleRadius = value; shapeVersion++; } }
        public float height { get { return capsuleHeight; } set { capsuleHeight = value; shapeVersion++; } }
        public int direction { get { return capsuleDirection; } set { capsuleDirection = value; shapeVersion++; } }

        internal override PhysicsShape GetShape()
        {
            float r = Mathf.Abs(capsuleRadius);
            float half = Mathf.Max(Mathf.Abs(capsuleHeight) * 0.5f, r);
            var size = new Vector3(r, r, r);
            if (capsuleDirection == 0)
                size.x = half;
            else if (capsuleDirection == 2)
                size.z = half;
            else
                size.y = half;
            return PhysicsShape.Box(transform.localToWorldMatrix, capsuleCenter, size);
        }
    }

    public sealed class TerrainData : Object
    {
        public Vector3 size { get; set; }
    }

    public sealed class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
    }

    /// <summary>The box of its terrain data's size from the object's position.</summary>
    public sealed class TerrainCollider : Collider
    {
        public TerrainData terrainData { get; set; }

        internal override bool CacheShape { get { return false; } }

        internal override PhysicsShape GetShape()
        {
            TerrainData data = terrainData;
            if (data == null)
            {
                Terrain terrain = GetComponent<Terrain>();
                data = terrain != null ? terrain.terrainData : null;
            }
            Vector3 size = data != null ? data.size : Vector3.zero;
            return PhysicsShape.WorldBox(transform.position + size * 0.5f, size * 0.5f);
        }
    }

    public struct WheelHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }

    /// <summary>A ray-suspended wheel: a ray down finds the ground, the wheel holds its body up at half
    /// suspension travel, drives it with motorTorque, brakes with brakeTorque and grips sideways.</summary>
    public sealed class WheelCollider : Collider
    {
        Vector3 wheelCenter;
        float wheelRadius = 0.5f;
        /// <summary>
        /// Suspension travel stays at 0.3, scaled by the transform, because this stub has no
        /// suspensionDistance property; Unity's WheelCollider lets it be set.
        /// </summary>
        float suspension = 0.3f;
        float motor;
        float brake;
        float steer;
        /// <summary>
        /// Spin speed and ground contact are kept only internally here; Unity's WheelCollider
        /// exposes them through rpm, isGrounded and GetGroundHit.
        /// </summary>
        float wheelRpm;
        float spinAngle;
        bool grounded;
        WheelHit groundHit;
        Vector3 brakeAt, brakeDir;  // contact point and rolling direction of the last drive step

        public Vector3 center { get { return wheelCenter; } set { wheelCenter = value; shapeVersion++; } }
        public float radius { get { return wheelRadius; } set { wheelRadius = value; shapeVersion++; } }
        public float steerAngle { get { return steer; } set { steer = value; } }

        public float motorTorque
        {
            get { return motor; }
            set
            {
                motor = value;
                WakeBody(value);
            }
        }

        public float brakeTorque
        {
            get { return brake; }
            set
            {
                brake = value;
                WakeBody(value);
            }
        }

        void WakeBody(float value)
        {
            if (value == 0f)
                return;
            Rigidbody body = attachedRigidbody;
            if (body != null && body.IsSleeping())
                body.WakeUp();
        }

        static float Scale(Transform t)
        {
            Vector3 s = t.lossyScale;
            return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }

        internal override PhysicsShape GetShape()
        {
            Transform t = transform;
            return PhysicsShape.Sphere(t.TransformPoint(wheelCenter), wheelRadius * Scale(t));
        }

        internal static void StepWheels(float dt)
        {
            var byBody = new Dictionary<Rigidbody, List<WheelCollider>>(ReferenceEqualityComparer.Instance);
            var order = new List<Rigidbody>();
            foreach (Collider c in PhysicsWorld.colliders.ToArray())
            {
                var wheel = c as WheelCollider;
                if (wheel == null)
                    continue;
                if (!PhysicsWorld.LiveCollider(wheel))
                {
                    wheel.grounded = false;
                    continue;
                }
                Rigidbody body = wheel.attachedRigidbody;
                if (body == null || !PhysicsWorld.Live(body) || body.isKinematic || body.sleeping)
                {
                    wheel.Probe(body);
                    continue;
                }
                List<WheelCollider> list;
                if (!byBody.TryGetValue(body, out list))
                {
                    list = new List<WheelCollider>();
                    byBody[body] = list;
                    order.Add(body);
                }
                list.Add(wheel);
            }
            foreach (Rigidbody body in order)
            {
                List<WheelCollider> wheels = byBody[body];
                float lift = 0f;
                Vector3 liftUp = Vector3.up;
                int onGround = 0;
                foreach (WheelCollider w in wheels)
                {
                    float need = w.Probe(body);
                    if (w.grounded)
                        onGround++;
                    if (need > lift)
                    {
                        lift = need;
                        liftUp = w.transform.up;
                    }
                }
                if (lift > 0f)
                    body.Rest(lift, liftUp, false, dt);
                // Every wheel works from the same velocities, then all pushes apply together.
                var pushes = new List<KeyValuePair<Vector3, Vector3>>();
                foreach (WheelCollider w in wheels)
                    w.Drive(body, onGround, dt, pushes);
                foreach (KeyValuePair<Vector3, Vector3> p in pushes)
                    body.ApplyImpulse(p.Key, p.Value);
                // Brakes last, one wheel after another, so braked wheels hold the body against the others' torque.
                foreach (WheelCollider w in wheels)
                    w.Brake(body, dt);
            }
        }

        /// <summary>Casts the suspension ray; returns how far the body must rise to sit at half travel.</summary>
        float Probe(Rigidbody body)
        {
            Transform t = transform;
            float scale = Scale(t);
            float r = wheelRadius * scale, travel = suspension * scale;
            Vector3 origin = t.TransformPoint(wheelCenter);
            Vector3 down = -t.up;
            RaycastHit hit;
            grounded = PhysicsWorld.Cast(origin, down, r + travel, 0f, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore, null,
                c => c is WheelCollider || (body != null && ReferenceEquals(c.attachedRigidbody, body)) || PhysicsWorld.IsIgnored(this, c), out hit);
            if (!grounded)
                return 0f;
            groundHit = new WheelHit { point = hit.point, normal = hit.normal };
            return Mathf.Max(0f, r + travel * 0.5f - hit.distance);
        }

        /// <summary>Stops the rolling at the contact, up to what the brake torque holds in this step.</summary>
        void Brake(Rigidbody body, float dt)
        {
            if (!grounded || brake <= 0f || brakeDir == Vector3.zero)
                return;
            float most = brake / Mathf.Max(1e-3f, wheelRadius * Scale(transform)) * dt;
            float stop = -Vector3.Dot(body.PointVelocity(brakeAt), brakeDir) * body.EffectiveMass(brakeAt, brakeDir);
            body.ApplyImpulse(brakeDir * Mathf.Clamp(stop, -most, most), brakeAt);
        }

        void Drive(Rigidbody body, int onGround, float dt, List<KeyValuePair<Vector3, Vector3>> pushes)
        {
            Transform t = transform;
            float r = Mathf.Max(1e-3f, wheelRadius * Scale(t));
            if (!grounded)
            {
                if (brake > 0f)
                    wheelRpm = 0f;
                spinAngle = Mathf.Repeat(spinAngle + wheelRpm * 6f * dt, 360f);
                return;
            }
            Vector3 up = t.up;
            Vector3 n = groundHit.normal;
            Vector3 fwd = Vector3.ProjectOnPlane(Quaternion.AngleAxis(steer, up) * t.forward, n).normalized;
            if (fwd == Vector3.zero)
                return;
            Vector3 side = Vector3.Cross(n, fwd).normalized;
            Vector3 com = body.worldCenterOfMass;
            Vector3 at = groundHit.point + up * Vector3.Dot(com - groundHit.point, up);
            Vector3 v = body.PointVelocity(at);
            float along = Vector3.Dot(v, fwd), across = Vector3.Dot(v, side);
            float share = 1f / Mathf.Max(1, onGround);

            float push = motor / r * dt;
            brakeAt = at;
            brakeDir = fwd;
            float grip = -across * body.EffectiveMass(at, side) * share;
            pushes.Add(new KeyValuePair<Vector3, Vector3>(fwd * push + side * grip, at));

            wheelRpm = brake > 0f && Mathf.Abs(along) < 0.01f ? 0f : along / (2f * Mathf.PI * r) * 60f;
            spinAngle = Mathf.Repeat(spinAngle + wheelRpm * 6f * dt, 360f);
        }
    }

    /// <summary>An upright capsule moved by Move/SimpleMove: it steps onto ground below (up to stepOffset), and static or
    /// kinematic colliders in the way stop the sideways part of a move.</summary>
    public sealed class CharacterController : Collider
    {
        Vector3 controllerCenter;
        /// <summary>
        /// Radius, height and stepOffset always keep these values, since the stub gives no setters
        /// for them; in Unity's CharacterController all three can be set.
        /// </summary>
        float controllerRadius = 0.5f;
        float controllerHeight = 2f;
        float step = 0.3f;
        const float Skin = 0.08f;
        Vector3 moveVelocity;
        bool grounded;
        float fallSpeed;

        public Vector3 center { get { return controllerCenter; } set { controllerCenter = value; shapeVersion++; } }
        public Vector3 velocity { get { return moveVelocity; } }

        void Extents(out Vector3 worldCenter, out float halfHeight, out float r)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            r = Mathf.Abs(controllerRadius) * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
            halfHeight = Mathf.Max(Mathf.Abs(controllerHeight) * Mathf.Abs(s.y) * 0.5f, r);
            worldCenter = t.TransformPoint(controllerCenter);
        }

        internal override PhysicsShape GetShape()
        {
            Vector3 c;
            float half, r;
            Extents(out c, out half, out r);
            return PhysicsShape.WorldBox(c, new Vector3(r, half, r));
        }

        bool Own(Collider c)
        {
            return ReferenceEquals(c, this) || c.transform.IsChildOf(transform);
        }

        /// <summary>The colliders the body (without its lowest stepOffset) overlaps at the given centre.</summary>
        HashSet<Collider> Obstacles(Vector3 worldCenter, float half, float r)
        {
            float raise = Mathf.Min(step, half);
            PhysicsShape box = PhysicsShape.WorldBox(worldCenter + Vector3.up * (raise * 0.5f), new Vector3(r, half - raise * 0.5f, r));
            Bounds bb = box.Aabb();
            var found = new HashSet<Collider>(ReferenceEqualityComparer.Instance);
            foreach (Collider c in PhysicsWorld.colliders)
            {
                if (c.isTrigger || c is CharacterController || c is WheelCollider || !PhysicsWorld.LiveCollider(c) || Own(c))
                    continue;
                Rigidbody body = c.attachedRigidbody;
                if (body != null && !body.isKinematic)
                    continue;
                PhysicsShape s = c.Shape();
                if (!s.Aabb().Intersects(bb) || !PhysicsShape.Overlap(s, box) || PhysicsWorld.IsIgnored(this, c))
                    continue;
                found.Add(c);
            }
            return found;
        }

        bool Blocked(HashSet<Collider> before, Vector3 worldCenter, float half, float r)
        {
            foreach (Collider c in Obstacles(worldCenter, half, r))
                if (!before.Contains(c))
                    return true;
            return false;
        }

        public CollisionFlags Move(Vector3 motion)
        {
            if (!PhysicsWorld.LiveCollider(this))
                return CollisionFlags.None;
            Transform t = transform;
            Vector3 start = t.position;
            Vector3 c0;
            float half, r;
            Extents(out c0, out half, out r);
            CollisionFlags flags = CollisionFlags.None;

            var horizontal = new Vector3(motion.x, 0f, motion.z);
            Vector3 shift = horizontal;
            if (horizontal.sqrMagnitude > 0f)
            {
                HashSet<Collider> before = Obstacles(c0, half, r);
                // A blocked sideways move tries the X part alone, then the Z part alone, and
                // otherwise stops. Unity's CharacterController instead slides along the surface it
                // hits.
                if (Blocked(before, c0 + shift, half, r))
                {
                    flags |= CollisionFlags.Sides;
                    var onlyX = new Vector3(motion.x, 0f, 0f);
                    var onlyZ = new Vector3(0f, 0f, motion.z);
                    if (motion.x != 0f && !Blocked(before, c0 + onlyX, half, r))
                        shift = onlyX;
                    else if (motion.z != 0f && !Blocked(before, c0 + onlyZ, half, r))
                        shift = onlyZ;
                    else
                        shift = Vector3.zero;
                }
            }

            Vector3 c1 = c0 + shift;
            float bottom = c1.y - half;
            float dy = motion.y;
            // Upward motion is applied in full and is never tested against colliders above, so
            // CollisionFlags.Above is never set here. Unity's CharacterController stops at
            // ceilings and reports Above.
            float rise = dy;
            grounded = false;
            RaycastHit hit = default(RaycastHit);
            float probe = half + Mathf.Max(0f, -dy) + Skin;
            bool ground = dy <= 0f && PhysicsWorld.Cast(c1, Vector3.down, probe, 0f, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore, null,
                c => c is CharacterController || c is WheelCollider || Own(c) || PhysicsWorld.IsIgnored(this, c), out hit);
            if (ground)
            {
                float groundY = c1.y - hit.distance;
                if (groundY <= bottom + step && bottom + dy <= groundY + Skin)
                {
                    rise = groundY - bottom;
                    grounded = true;
                    flags |= CollisionFlags.Below;
                }
            }
            t.position = start + shift + Vector3.up * rise;
            float dt = Time.deltaTime;
            moveVelocity = dt > 0f ? (t.position - start) / dt : Vector3.zero;
            return flags;
        }

        /// <summary>Moves at the given speed (its y ignored) with gravity; true when grounded.</summary>
        public bool SimpleMove(Vector3 speed)
        {
            if (!PhysicsWorld.LiveCollider(this))
                return false;
            float dt = Time.deltaTime;
            if (grounded)
                fallSpeed = 0f;
            fallSpeed += PhysicsWorld.gravity.y * dt;
            Move(new Vector3(speed.x, fallSpeed, speed.z) * dt);
            if (grounded)
                fallSpeed = 0f;
            return grounded;
        }
    }
}
