// Stand-in for Unity's UnityEngine API (physics: joints): a plain engine stand-in, not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A joint holds its body to the connected body (or to the world when there is none) from the pose
    /// they had when it first acted. It breaks - OnJointBreak(force) to its object, then destroyed - when the
    /// force it needs (mass x correction / step squared) passes breakForce, or the torque passes breakTorque.</summary>
    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        Rigidbody connected;
        float forceLimit = float.PositiveInfinity;
        float torqueLimit = float.PositiveInfinity;
        Vector3 localAnchor;
        Vector3 otherAnchor;
        Vector3 jointAxis = Vector3.right;
        bool autoConfigure = true;
        bool collideConnected;
        bool preprocessing = true;
        Vector3 lastForce;
        Vector3 lastTorque;

        // The pose relative to the connected frame, taken when the joint first acts.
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
        public float breakTorque { get { return torqueLimit; } set { torqueLimit = value; } }
        public Vector3 anchor { get { return localAnchor; } set { localAnchor = value; } }
        public Vector3 axis { get { return jointAxis; } set { jointAxis = value; } }
        public bool autoConfigureConnectedAnchor { get { return autoConfigure; } set { autoConfigure = value; } }
        public bool enableCollision { get { return collideConnected; } set { collideConnected = value; } }
        public bool enablePreprocessing { get { return preprocessing; } set { preprocessing = value; } }
        public Vector3 currentForce { get { return lastForce; } }
        public Vector3 currentTorque { get { return lastTorque; } }

        /// <summary>In the connected body's space (world space without one); worked out from the anchor while auto-configured.</summary>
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

        static void Frame(Rigidbody other, out Vector3 position, out Quaternion rotation)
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

        internal void Bind()
        {
            Rigidbody other = Connected;
            Vector3 fp;
            Quaternion fr;
            Frame(other, out fp, out fr);
            Transform t = transform;
            Quaternion inv = Quaternion.Inverse(fr);
            relativePosition = inv * (t.position - fp);
            relativeRotation = inv * t.rotation;
            if (autoConfigure)
                otherAnchor = AutoAnchor();
            bound = true;
        }

        /// <summary>Where the body should be this step; the default keeps the whole relative pose.</summary>
        internal virtual void Target(Rigidbody body, Vector3 framePosition, Quaternion frameRotation, out Vector3 position, out Quaternion rotation)
        {
            rotation = frameRotation * relativeRotation;
            position = framePosition + frameRotation * relativePosition;
        }

        /// <summary>The velocities the body takes on after being set to its target.</summary>
        internal virtual void FollowVelocity(Rigidbody body, Rigidbody other, out Vector3 v, out Vector3 w)
        {
            v = other != null ? other.PointVelocity(body.worldCenterOfMass) : Vector3.zero;
            w = other != null ? other.angularVelocity : Vector3.zero;
        }

        internal virtual void Solve(Rigidbody body, float dt)
        {
            Rigidbody other = Connected;
            Vector3 fp;
            Quaternion fr;
            Frame(other, out fp, out fr);
            Vector3 pos;
            Quaternion rot;
            Target(body, fp, fr, out pos, out rot);
            Transform t = transform;
            Vector3 correction = pos - t.position;
            float angle;
            Vector3 turnAxis;
            (rot * Quaternion.Inverse(t.rotation)).ToAngleAxis(out angle, out turnAxis);
            if (angle > 180f)
                angle -= 360f;
            float force = body.mass * correction.magnitude / (dt * dt);
            float torque = body.AverageInertia * Mathf.Abs(angle) * Mathf.Deg2Rad / (dt * dt);
            lastForce = correction.sqrMagnitude > 0f ? correction.normalized * force : Vector3.zero;
            lastTorque = float.IsNaN(turnAxis.x) ? Vector3.zero : turnAxis * torque;
            if (Breaks(force, torque))
                return;
            t.rotation = rot;
            t.position = pos;
            Vector3 v, w;
            FollowVelocity(body, other, out v, out w);
            body.SetVelocities(v, w);
        }

        internal bool Breaks(float force, float torque)
        {
            if (!(force > forceLimit) && !(torque > torqueLimit))
                return false;
            GameObject go = gameObject;
            go.SendMessage("OnJointBreak", force, SendMessageOptions.DontRequireReceiver);
            if (!destroyed)
                DestroyImmediate(this);
            return true;
        }

        /// <summary>Bodies held rigidly (fixed, character, hinge) this step, to the body holding them.</summary>
        internal static readonly Dictionary<Rigidbody, Rigidbody> heldTo = new Dictionary<Rigidbody, Rigidbody>(ReferenceEqualityComparer.Instance);

        /// <summary>The body at the top of a chain of rigid holds.</summary>
        internal static Rigidbody Root(Rigidbody body)
        {
            Rigidbody next;
            for (int i = 0; i < 64 && heldTo.TryGetValue(body, out next); i++)
                body = next;
            return body;
        }

        /// <summary>Before the bodies move: joints whose body just became dynamic take their pose; joints on a
        /// kinematic body let go of it, to take it again when the body is dynamic.</summary>
        internal static void BindJoints()
        {
            foreach (Joint j in PhysicsWorld.joints.ToArray())
            {
                if (!PhysicsWorld.Live(j))
                    continue;
                Rigidbody body = j.GetComponent<Rigidbody>();
                Rigidbody other = j.Connected;
                if (body == null || !PhysicsWorld.Live(body) || body.isKinematic)
                    j.bound = false;
                else if (!j.bound && (other == null || PhysicsWorld.Live(other)))
                    j.Bind();
            }
        }

        /// <summary>Joints act after the bodies moved, those holding to a jointed body after its own joint.</summary>
        internal static void StepJoints(float dt)
        {
            PhysicsWorld.jointedPairs.Clear();
            heldTo.Clear();
            var live = new List<Joint>();
            var byBody = new Dictionary<Rigidbody, Joint>(ReferenceEqualityComparer.Instance);
            foreach (Joint j in PhysicsWorld.joints.ToArray())
            {
                if (!PhysicsWorld.Live(j))
                    continue;
                live.Add(j);
                Rigidbody body = j.GetComponent<Rigidbody>();
                if (body != null && !byBody.ContainsKey(body))
                    byBody[body] = j;
                Rigidbody other = j.Connected;
                if (body != null && other != null && !j.collideConnected)
                    PhysicsWorld.jointedPairs.Add(PhysicsWorld.Key(body, other));
            }
            var depth = new Dictionary<Joint, int>(ReferenceEqualityComparer.Instance);
            foreach (Joint j in live)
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
            live.Sort((a, b) => depth[a].CompareTo(depth[b]));
            foreach (Joint j in live)
            {
                if (j.destroyed)
                    continue;
                Rigidbody body = j.GetComponent<Rigidbody>();
                if (body == null || !PhysicsWorld.Live(body) || body.isKinematic)
                    continue;
                Rigidbody other = j.Connected;
                if (other != null && !PhysicsWorld.Live(other))
                    continue;
                if (!j.bound)
                    j.Bind();
                if (body.IsSleeping())
                    body.WakeUp();
                body.jointStep = PhysicsWorld.stepIndex;
                j.Solve(body, dt);
                if (!j.destroyed && !(j is SpringJoint) && other != null && !other.isKinematic && !ReferenceEquals(other, body))
                    heldTo[body] = other;
            }
        }
    }

    public class FixedJoint : Joint
    {
    }

    /// <summary>Held like a fixed joint.</summary>
    public class CharacterJoint : Joint
    {
    }

    /// <summary>The anchor stays on the connected anchor and the body turns only about the axis.</summary>
    public class HingeJoint : Joint
    {
        internal override void Target(Rigidbody body, Vector3 framePosition, Quaternion frameRotation, out Vector3 position, out Quaternion rotation)
        {
            Transform t = transform;
            Vector3 localAxis = axis.sqrMagnitude > 1e-12f ? axis.normalized : Vector3.right;
            Vector3 hinge = relativeRotation * localAxis;
            Quaternion turn = (Quaternion.Inverse(frameRotation) * t.rotation) * Quaternion.Inverse(relativeRotation);
            float along = turn.x * hinge.x + turn.y * hinge.y + turn.z * hinge.z;
            var twist = new Quaternion(hinge.x * along, hinge.y * along, hinge.z * along, turn.w);
            float len = Mathf.Sqrt(twist.x * twist.x + twist.y * twist.y + twist.z * twist.z + twist.w * twist.w);
            twist = len > 1e-9f ? new Quaternion(twist.x / len, twist.y / len, twist.z / len, twist.w / len) : Quaternion.identity;
            rotation = frameRotation * twist * relativeRotation;
            Vector3 offset = rotation * Vector3.Scale(anchor, t.lossyScale);
            position = ConnectedAnchorWorld - offset;
        }

        internal override void FollowVelocity(Rigidbody body, Rigidbody other, out Vector3 v, out Vector3 w)
        {
            Vector3 hinge = transform.rotation * (axis.sqrMagnitude > 1e-12f ? axis.normalized : Vector3.right);
            Vector3 baseSpin = other != null ? other.angularVelocity : Vector3.zero;
            float rate = Vector3.Dot(body.angularVelocity - baseSpin, hinge);
            Vector3 pivot = ConnectedAnchorWorld;
            Vector3 com = body.worldCenterOfMass;
            v = (other != null ? other.PointVelocity(com) : Vector3.zero) + Vector3.Cross(hinge * rate, com - pivot);
            w = baseSpin + hinge * rate;
        }
    }

    /// <summary>Pulls the anchors together with spring and damper once their distance leaves [minDistance, maxDistance].</summary>
    public class SpringJoint : Joint
    {
        float springRate = 10f;
        float damping = 0.2f;
        float nearest;
        float farthest;

        public float spring { get { return springRate; } set { springRate = value; } }
        public float damper { get { return damping; } set { damping = value; } }
        public float minDistance { get { return nearest; } set { nearest = value; } }
        public float maxDistance { get { return farthest; } set { farthest = value; } }

        internal override void Solve(Rigidbody body, float dt)
        {
            Rigidbody other = Connected;
            Vector3 a = transform.TransformPoint(anchor);
            Vector3 b = ConnectedAnchorWorld;
            Vector3 gap = b - a;
            float distance = gap.magnitude;
            float stretch = distance > farthest ? distance - farthest : distance < nearest ? distance - nearest : 0f;
            if (stretch == 0f || distance < 1e-6f)
                return;
            Vector3 dir = gap / distance;
            Vector3 otherVelocity = other != null ? other.PointVelocity(b) : Vector3.zero;
            float closing = Vector3.Dot(otherVelocity - body.PointVelocity(a), dir);
            float force = springRate * stretch + damping * closing;
            if (Breaks(Mathf.Abs(force), 0f))
                return;
            bool both = other != null && !other.isKinematic;
            float mass = body.EffectiveMass(a, dir);
            if (both)
                mass = 1f / (1f / mass + 1f / Mathf.Max(1e-6f, other.EffectiveMass(b, dir)));
            // No more than closes the stretch in one step, so stiff springs stay stable.
            float impulse = force * dt;
            float most = mass * Mathf.Abs(stretch) / dt;
            impulse = Mathf.Clamp(impulse, -most, most);
            body.ApplyImpulse(dir * impulse, a);
            if (both)
                other.ApplyImpulse(-dir * impulse, b);
        }
    }
}
