// Stand-in for Unity's UnityEngine API (math types): a plain engine stand-in, not Unity.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A rotation. Angles are in degrees; Euler angles apply Z, then X, then Y (Unity's order),
    /// and q * v rotates v, (a * b) * v == a * (b * v).
    /// </summary>
    public struct Quaternion : IEquatable<Quaternion>
    {
        public const float kEpsilon = 1E-06f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public Quaternion normalized
        {
            get { return Normalize(this); }
        }

        public static Quaternion Normalize(Quaternion q)
        {
            double mag = Math.Sqrt((double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w);
            if (mag < Mathf.Epsilon)
            {
                return identity;
            }
            return new Quaternion((float)(q.x / mag), (float)(q.y / mag), (float)(q.z / mag), (float)(q.w / mag));
        }

        /// <summary>Euler angles in degrees, each in 0..360 (Unity's ranges and order).</summary>
        public Vector3 eulerAngles
        {
            get { return MakePositive(ToEulerRad(this) * Mathf.Rad2Deg); }
            set { this = Euler(value); }
        }

        public static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        /// <summary>Rotation of z degrees about z, then x degrees about x, then y degrees about y.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * (Math.PI / 180.0) * 0.5;
            double hy = y * (Math.PI / 180.0) * 0.5;
            double hz = z * (Math.PI / 180.0) * 0.5;
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);
            // q = qy * qx * qz
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            if (n.sqrMagnitude == 0f)
            {
                return identity;
            }
            double half = angle * (Math.PI / 180.0) * 0.5;
            float s = (float)Math.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
        }

        /// <summary>Angle in degrees (0..360) and unit axis of this rotation.</summary>
        public void ToAngleAxis(out float angle, out Vector3 axis)
        {
            Quaternion q = Normalize(this);
            double w = Math.Max(-1.0, Math.Min(1.0, (double)q.w));
            angle = (float)(2.0 * Math.Acos(w) * (180.0 / Math.PI));
            double s = Math.Sqrt(1.0 - w * w);
            if (s < 1E-06)
            {
                axis = Vector3.right;
            }
            else
            {
                axis = new Vector3((float)(q.x / s), (float)(q.y / s), (float)(q.z / s));
            }
        }

        /// <summary>The rotation that turns fromDirection onto toDirection by the shortest arc.</summary>
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 from = fromDirection.normalized;
            Vector3 to = toDirection.normalized;
            if (from.sqrMagnitude == 0f || to.sqrMagnitude == 0f)
            {
                return identity;
            }
            float dot = Vector3.Dot(from, to);
            if (dot >= 1f - kEpsilon)
            {
                return identity;
            }
            if (dot <= -1f + kEpsilon)
            {
                Vector3 axis = Vector3.AnyPerpendicular(from);
                return new Quaternion(axis.x, axis.y, axis.z, 0f);
            }
            Vector3 c = Vector3.Cross(from, to);
            return Normalize(new Quaternion(c.x, c.y, c.z, 1f + dot));
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        /// <summary>
        /// The rotation whose forward (z) is along forward and whose up (y) is as close to upwards
        /// as possible. A zero forward gives identity.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 z = forward.normalized;
            // A zero forward returns identity silently in this stub, unlike Unity, which returns
            // identity and also logs a message that the look rotation viewing vector is zero.
            if (z.sqrMagnitude == 0f)
            {
                return identity;
            }
            Vector3 xAxis = Vector3.Cross(upwards, z);
            float xMag = xAxis.magnitude;
            if (xMag < 1E-06f)
            {
                // Upwards is parallel to forward (or zero): any roll will do.
                return FromToRotation(Vector3.forward, z);
            }
            xAxis /= xMag;
            Vector3 yAxis = Vector3.Cross(z, xAxis);
            return FromBasis(xAxis, yAxis, z);
        }

        /// <summary>Quaternion of the rotation matrix whose columns are the given orthonormal axes.</summary>
        internal static Quaternion FromBasis(Vector3 xAxis, Vector3 yAxis, Vector3 zAxis)
        {
            double m00 = xAxis.x, m01 = yAxis.x, m02 = zAxis.x;
            double m10 = xAxis.y, m11 = yAxis.y, m12 = zAxis.y;
            double m20 = xAxis.z, m21 = yAxis.z, m22 = zAxis.z;
            double trace = m00 + m11 + m22;
            double qx, qy, qz, qw;
            if (trace > 0.0)
            {
                double s = Math.Sqrt(trace + 1.0) * 2.0;
                qw = 0.25 * s;
                qx = (m21 - m12) / s;
                qy = (m02 - m20) / s;
                qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
                qw = (m21 - m12) / s;
                qx = 0.25 * s;
                qy = (m01 + m10) / s;
                qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
                qw = (m02 - m20) / s;
                qx = (m01 + m10) / s;
                qy = 0.25 * s;
                qz = (m12 + m21) / s;
            }
            else
            {
                double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
                qw = (m10 - m01) / s;
                qx = (m02 + m20) / s;
                qy = (m12 + m21) / s;
                qz = 0.25 * s;
            }
            return Normalize(new Quaternion((float)qx, (float)qy, (float)qz, (float)qw));
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            float sqr = Dot(rotation, rotation);
            if (sqr < Mathf.Epsilon)
            {
                return identity;
            }
            float inv = 1f / sqr;
            return new Quaternion(-rotation.x * inv, -rotation.y * inv, -rotation.z * inv, rotation.w * inv);
        }

        /// <summary>Angle in degrees (0..180) between two rotations.</summary>
        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
            if (dot > 1f - kEpsilon)
            {
                return 0f;
            }
            return (float)(Math.Acos(dot) * 2.0 * (180.0 / Math.PI));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            return SlerpUnclamped(a, b, Mathf.Clamp01(t));
        }

        /// <summary>Spherical interpolation along the shorter arc; the result is normalized.</summary>
        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            a = Normalize(a);
            b = Normalize(b);
            double dot = (double)a.x * b.x + (double)a.y * b.y + (double)a.z * b.z + (double)a.w * b.w;
            if (dot < 0.0)
            {
                dot = -dot;
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            double wa, wb;
            if (dot > 0.9999)
            {
                wa = 1.0 - t;
                wb = t;
            }
            else
            {
                double theta = Math.Acos(Math.Min(dot, 1.0));
                double sinTheta = Math.Sin(theta);
                wa = Math.Sin((1.0 - t) * theta) / sinTheta;
                wb = Math.Sin(t * theta) / sinTheta;
            }
            return Normalize(new Quaternion(
                (float)(wa * a.x + wb * b.x),
                (float)(wa * a.y + wb * b.y),
                (float)(wa * a.z + wb * b.z),
                (float)(wa * a.w + wb * b.w)));
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            return LerpUnclamped(a, b, Mathf.Clamp01(t));
        }

        /// <summary>Normalized linear interpolation along the shorter arc.</summary>
        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            if (Dot(a, b) < 0f)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            float s = 1f - t;
            return Normalize(new Quaternion(
                s * a.x + t * b.x,
                s * a.y + t * b.y,
                s * a.z + t * b.z,
                s * a.w + t * b.w));
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        /// <summary>Rotates the point (assumes a unit quaternion, as Unity does).</summary>
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x2 = rotation.x * 2f;
            float y2 = rotation.y * 2f;
            float z2 = rotation.z * 2f;
            float xx = rotation.x * x2;
            float yy = rotation.y * y2;
            float zz = rotation.z * z2;
            float xy = rotation.x * y2;
            float xz = rotation.x * z2;
            float yz = rotation.y * z2;
            float wx = rotation.w * x2;
            float wy = rotation.w * y2;
            float wz = rotation.w * z2;
            Vector3 result;
            result.x = (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z;
            result.y = (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z;
            result.z = (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z;
            return result;
        }

        /// <summary>True when the rotations are (nearly) the same; q and -q compare unequal, as in Unity.</summary>
        public static bool operator ==(Quaternion lhs, Quaternion rhs)
        {
            return Dot(lhs, rhs) > 1f - kEpsilon;
        }

        public static bool operator !=(Quaternion lhs, Quaternion rhs)
        {
            return !(lhs == rhs);
        }

        // Euler angles in radians (x, y, z) for R = Ry * Rx * Rz, before wrapping into 0..2pi.
        private static Vector3 ToEulerRad(Quaternion rotation)
        {
            Quaternion q = Normalize(rotation);
            double x = q.x, y = q.y, z = q.z, w = q.w;
            double m00 = 1.0 - 2.0 * (y * y + z * z);
            double m02 = 2.0 * (x * z + y * w);
            double m10 = 2.0 * (x * y + z * w);
            double m11 = 1.0 - 2.0 * (x * x + z * z);
            double m12 = 2.0 * (y * z - x * w);
            double m20 = 2.0 * (x * z - y * w);
            double m22 = 1.0 - 2.0 * (x * x + y * y);
            double cosX = Math.Sqrt(m02 * m02 + m22 * m22);
            double ex = Math.Atan2(-m12, cosX);
            double ey, ez;
            if (cosX > 1E-05)
            {
                ey = Math.Atan2(m02, m22);
                ez = Math.Atan2(m10, m11);
            }
            else
            {
                // Gimbal lock (x at +-90): fold all of the turn into y.
                ey = Math.Atan2(-m20, m00);
                ez = 0.0;
            }
            return new Vector3((float)ex, (float)ey, (float)ez);
        }

        // Wraps degrees into 0..360 the way Unity does (tiny negatives stay as they are).
        private static Vector3 MakePositive(Vector3 euler)
        {
            float negativeFlip = -0.0001f * Mathf.Rad2Deg;
            float positiveFlip = 360f + negativeFlip;
            for (int i = 0; i < 3; i++)
            {
                float v = euler[i];
                if (v < negativeFlip)
                {
                    v += 360f;
                }
                else if (v > positiveFlip)
                {
                    v -= 360f;
                }
                // Adding zero turns -0 into +0, so identity prints as (0.0, 0.0, 0.0).
                euler[i] = v + 0f;
            }
            return euler;
        }

        public bool Equals(Quaternion other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        }

        public override bool Equals(object other)
        {
            return other is Quaternion && Equals((Quaternion)other);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return ToString("F1");
        }

        public string ToString(string format)
        {
            return "(" + x.ToString(format, CultureInfo.InvariantCulture) + ", "
                + y.ToString(format, CultureInfo.InvariantCulture) + ", "
                + z.ToString(format, CultureInfo.InvariantCulture) + ", "
                + w.ToString(format, CultureInfo.InvariantCulture) + ")";
        }
    }
}
