// Stand-in for Unity's UnityEngine API (physics: joints): a plain engine stand-in, not Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A joint holds its body to the connected body (to the world when there is none); the connected body
    /// is not pulled back. Each fixed step, before the bodies move, the body's velocities are corrected to what the
    /// joint allows; after they moved, its pose is put back exactly. The force of that correction (impulse / step)
    /// is compared with breakForce: a joint that breaks sends OnJointBreak(force) to its object and is destroyed.</summary>
    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        Rigidbody connected;
        float forceLimit = float.PositiveInfinity;
        Vector3 localAnchor;
        Vector3 otherAnchor;
        Vector3 jointAxis = Vector3.right;
        bool autoConfigure = true;
        bool preprocessing = true;

        // The body's pose relative to the connected frame, taken when the joint first acts.
        internal bool bound;
        internal Vector3 relativePosition;
        internal Quaternion relativeRotation = Quaternion.identity;

        public Rigidbody connectedBody
        {
            get { return connected; }
            set
            {
                connected = value;
                bound = false;
            }
        }

        public float breakForce { get { return forceLimit; } set { forceLimit = value; } }
        public Vector3 anchor { get { return localAnchor; } set { localAnchor = value; } }
        public Vector3 axis { get { return jointAxis; } set { jointAxis = value; } }
        public bool autoConfigureConnectedAnchor { get { return autoConfigure; } set { autoConfigure = value; } }
        public bool enablePreprocessing { get { return preprocessing; } set { preprocessing = value; } }

        /// <summary>In the connected body's space (world space without one); while auto-configured it is where the
        /// anchor was when the joint first acted.</summary>
        public Vector3 connectedAnchor
        {
            get
            {
                if (autoConfigure && !bound)
                    return AutoAnchor();
                return otherAnchor;
            }
            set { otherAnchor = value; }
        }

        Vector3 AutoAnchor()
        {
            Vector3 world = transform.TransformPoint(localAnchor);
            Rigidbody other = Connected;
            return other != null ? other.transform.InverseTransformPoint(world) : world;
        }

        internal Rigidbody Connected { get { return connected != null ? connected : null; } }

        internal Vector3 AnchorWorld { get { return transform.TransformPoint(localAnchor); } }

        internal Vector3 ConnectedAnchorWorld
        {
            get
            {
                Rigidbody other = Connected;
                return other != null ? other.transform.TransformPoint(otherAnchor) : otherAnchor;
            }
        }

        internal override void OnAddedInternal() { PhysicsWorld.Register(this); }

        internal override void OnCopied(Component source)
        {
            bound = false;
            PhysicsWorld.Register(this);
        }

        internal override void OnDestroyedInternal() { PhysicsWorld.Unregister(this); }

        internal static void Frame(Rigidbody other, out Vector3 position, out Quaternion rotation)
        {
            if (other != null)
            {
                position = other.transform.position;
                rotation = other.transform.rotation;
            }
            else
            {
                position = Vector3.zero;
                rotation = Quaternion.identity;
            }
        }

        void Bind()
        {
            Vector3 fp;
            Quaternion fr;
            Frame(Connected, out fp, out fr);
            Transform t = transform;
            Quaternion inv = Quaternion.Inverse(fr);
            relativePosition = inv * (t.position - fp);
            relativeRotation = inv * t.rotation;
            if (autoConfigure)
                otherAnchor = AutoAnchor();
            bound = true;
        }

        /// <summary>Fixed: the body takes the connected body's motion.</summary>
        internal virtual void SolveVelocity(Rigidbody body, Rigidbody other, float dt)
        {
            Vector3 v = other != null ? other.PointVelocity(body.worldCenterOfMass) : Vector3.zero;
            Vector3 w = other != null ? other.angularVelocity : Vector3.zero;
            float force = body.mass * (v - body.velocity).magnitude / dt;
            if (!Breaks(force))
                body.SetVelocities(v, w);
        }

        /// <summary>Fixed: the whole relative pose.</summary>
        internal virtual void Project(Rigidbody body, Rigidbody other)
        {
            Vector3 fp;
            Quaternion fr;
            Frame(other, out fp, out fr);
            Transform t = transform;
            t.rotation = fr * relativeRotation;
            t.position = fp + fr * relativePosition;
        }

        /// <summary>The impulse that makes the anchor move with the connected anchor.</summary>
        internal Vector3 AnchorImpulse(Rigidbody body, Rigidbody other)
        {
            Vector3 a = AnchorWorld;
            Vector3 target = other != null ? other.PointVelocity(ConnectedAnchorWorld) : Vector3.zero;
            return body.ImpulseFor(a, target - body.PointVelocity(a));
        }

        /// <summary>Moves the body so its anchor sits on the connected anchor.</summary>
        internal void PinAnchor()
        {
            Transform t = transform;
            t.position += ConnectedAnchorWorld - AnchorWorld;
        }

        internal bool Breaks(float force)
        {
            if (!(force > forceLimit))
                return false;
            gameObject.SendMessage("OnJointBreak", force, SendMessageOptions.DontRequireReceiver);
            if (!destroyed)
                DestroyImmediate(this);
            return true;
        }

        // ---- the fixed step ----
        static readonly List<Joint> active = new List<Joint>();

        /// <summary>Bodies held by a fixed, character or hinge joint this step, to the body holding them.</summary>
        internal static readonly Dictionary<Rigidbody, Rigidbody> heldTo = new Dictionary<Rigidbody, Rigidbody>(ReferenceEqualityComparer.Instance);

        /// <summary>The body at the top of a chain of holds.</summary>
        internal static Rigidbody Root(Rigidbody body)
        {
            Rigidbody next;
            for (int i = 0; i < 64 && heldTo.TryGetValue(body, out next); i++)
                body = next;
            return body;
        }

        static bool Usable(Joint j, out Rigidbody body, out Rigidbody other)
        {
            body = j.GetComponent<Rigidbody>();
            other = j.Connected;
            return !j.destroyed && PhysicsWorld.Live(j) && body != null && PhysicsWorld.Live(body) && !body.isKinematic
                && (other == null || PhysicsWorld.Live(other)) && !ReferenceEquals(body, other);
        }

        /// <summary>Before the velocities: a jointed body is kept awake and takes its relative pose the first time
        /// it is dynamic; a joint on a kinematic body lets go, to take the pose again later.</summary>
        internal static void BindJoints()
        {
            foreach (Joint j in PhysicsWorld.joints.ToArray())
            {
                Rigidbody body, other;
                if (!Usable(j, out body, out other))
                {
                    if (PhysicsWorld.Live(j) && (body == null || body.isKinematic))
                        j.bound = false;
                    continue;
                }
                if (body.IsSleeping())
                    body.WakeUp();
                if (!j.bound)
                    j.Bind();
            }
        }

        /// <summary>After gravity and forces: the joints correct the velocities, those holding to a jointed body
        /// after that body's own joint.</summary>
        internal static void SolveVelocities(float dt)
        {
            PhysicsWorld.jointedPairs.Clear();
            heldTo.Clear();
            active.Clear();
            var byBody = new Dictionary<Rigidbody, Joint>(ReferenceEqualityComparer.Instance);
            foreach (Joint j in PhysicsWorld.joints.ToArray())
            {
                Rigidbody body, other;
                if (!Usable(j, out body, out other) || !j.bound)
                    continue;
                active.Add(j);
                if (!byBody.ContainsKey(body))
                    byBody[body] = j;
                if (other != null)
                    PhysicsWorld.jointedPairs.Add(PhysicsWorld.Key(body, other));
            }
            var depth = new Dictionary<Joint, int>(ReferenceEqualityComparer.Instance);
            foreach (Joint j in active)
            {
                int d = 0;
                Joint k = j;
                while (d < 64)
                {
                    Rigidbody other = k.Connected;
                    Joint next;
                    if (other == null || !byBody.TryGetValue(other, out next) || ReferenceEquals(next, j))
                        break;
                    k = next;
                    d++;
                }
                depth[j] = d;
            }
            active.Sort((a, b) => depth[a].CompareTo(depth[b]));
            foreach (Joint j in active.ToArray())
            {
                Rigidbody body, other;
                if (!Usable(j, out body, out other))
                    continue;
                body.jointStep = PhysicsWorld.stepIndex;
                j.SolveVelocity(body, other, dt);
                if (!j.destroyed && !(j is SpringJoint) && other != null && !other.isKinematic)
                    heldTo[body] = other;
            }
        }

        /// <summary>After the bodies moved: each joint puts its body back where the joint holds it.</summary>
        internal static void ProjectPoses()
        {
            foreach (Joint j in active.ToArray())
            {
                Rigidbody body, other;
                if (Usable(j, out body, out other))
                    j.Project(body, other);
            }
        }
    }

    public class FixedJoint : Joint
    {
    }

    /// <summary>A ball joint: the anchor stays on the connected anchor and the body turns freely about it.</summary>
    public class CharacterJoint : Joint
    {
        internal override void SolveVelocity(Rigidbody body, Rigidbody other, float dt)
        {
            Vector3 impulse = AnchorImpulse(body, other);
            if (!Breaks(impulse.magnitude / dt))
                body.ApplyImpulse(impulse, AnchorWorld);
        }

        internal override void Project(Rigidbody body, Rigidbody other)
        {
            PinAnchor();
        }
    }

    /// <summary>The anchor stays on the connected anchor and the body turns only about the axis (fixed in the
    /// connected body's frame).</summary>
    public class HingeJoint : Joint
    {
        Vector3 LocalAxis { get { return axis.sqrMagnitude > 1e-12f ? axis.normalized : Vector3.right; } }

        Vector3 WorldAxis(Rigidbody other)
        {
            Vector3 fp;
            Quaternion fr;
            Frame(other, out fp, out fr);
            return fr * (relativeRotation * LocalAxis);
        }

        internal override void SolveVelocity(Rigidbody body, Rigidbody other, float dt)
        {
            Vector3 v0 = body.velocity, w0 = body.angularVelocity;
            Vector3 hinge = WorldAxis(other);
            Vector3 baseSpin = other != null ? other.angularVelocity : Vector3.zero;
            Vector3 rel = w0 - baseSpin;
            Vector3 off = rel - hinge * Vector3.Dot(rel, hinge);
            body.SetVelocities(v0, w0 - off);
            Vector3 impulse = AnchorImpulse(body, other);
            body.ApplyImpulse(impulse, AnchorWorld);
            rel = body.angularVelocity - baseSpin;
            Vector3 off2 = rel - hinge * Vector3.Dot(rel, hinge);
            body.SetVelocities(body.velocity, body.angularVelocity - off2);
            if (Breaks(impulse.magnitude / dt))
                body.SetVelocities(v0, w0);
        }

        internal override void Project(Rigidbody body, Rigidbody other)
        {
            Vector3 fp;
            Quaternion fr;
            Frame(other, out fp, out fr);
            Transform t = transform;
            Vector3 hinge = relativeRotation * LocalAxis;
            Quaternion turn = (Quaternion.Inverse(fr) * t.rotation) * Quaternion.Inverse(relativeRotation);
            float along = turn.x * hinge.x + turn.y * hinge.y + turn.z * hinge.z;
            var twist = new Quaternion(hinge.x * along, hinge.y * along, hinge.z * along, turn.w);
            float len = Mathf.Sqrt(twist.x * twist.x + twist.y * twist.y + twist.z * twist.z + twist.w * twist.w);
            twist = len > 1e-9f ? new Quaternion(twist.x / len, twist.y / len, twist.z / len, twist.w / len) : Quaternion.identity;
            t.rotation = fr * twist * relativeRotation;
            PinAnchor();
        }
    }

    /// <summary>Pulls the anchors together with spring and damper.</summary>
    public class SpringJoint : Joint
    {
        float springRate = 10f;
        float damping = 0.2f;

        internal override void SolveVelocity(Rigidbody body, Rigidbody other, float dt)
        {
            Vector3 a = AnchorWorld;
            Vector3 b = ConnectedAnchorWorld;
            Vector3 gap = b - a;
            float distance = gap.magnitude;
            if (distance < 1e-6f)
                return;
            Vector3 dir = gap / distance;
            Vector3 otherVelocity = other != null ? other.PointVelocity(b) : Vector3.zero;
            float closing = Vector3.Dot(otherVelocity - body.PointVelocity(a), dir);
            float force = springRate * distance + damping * closing;
            if (Breaks(Mathf.Abs(force)))
                return;
            bool both = other != null && !other.isKinematic;
            float mass = body.EffectiveMass(a, dir);
            if (both)
                mass = 1f / (1f / mass + 1f / Mathf.Max(1e-6f, other.EffectiveMass(b, dir)));
            // No more than closes the gap in one step, so stiff springs stay stable.
            float most = mass * distance / dt;
            float impulse = Mathf.Clamp(force * dt, -most, most);
            body.ApplyImpulse(dir * impulse, a);
            if (both)
                other.ApplyImpulse(-dir * impulse, b);
        }

        internal override void Project(Rigidbody body, Rigidbody other)
        {
        }
    }
}
