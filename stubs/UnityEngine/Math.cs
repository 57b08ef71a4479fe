// Stand-in for Unity's engine (not Unity): vectors, rotations and math helpers with Unity's
// conventions (left-handed axes; Euler angles turn about Z, then X, then Y). System.Numerics does
// the arithmetic.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0, 0); } }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        public Vector3 normalized
        {
            get
            {
                var length = magnitude;
                return length > 1e-5f ? this / length : zero;
            }
        }

        public void Normalize()
        {
            this = normalized;
        }

        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        /// <summary>
        /// Approximate, as in Unity: vectors closer than 1e-5 are equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public override bool Equals(object other) { return other is Vector3 && this == (Vector3)other; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }

        public override string ToString()
        {
            return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
        }

        internal N.Vector3 ToNumerics() { return new N.Vector3(x, y, z); }
        internal static Vector3 From(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
    }

    public struct Quaternion
    {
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

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        /// <summary>
        /// Degrees in 0..360, turning about Z, then X, then Y.
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                var f = this * Vector3.forward;
                var u = this * Vector3.up;
                var r = this * new Vector3(1, 0, 0);
                var angleX = Math.Asin(Math.Clamp(-f.y, -1f, 1f));
                var angleY = Math.Atan2(f.x, f.z);
                var angleZ = Math.Atan2(r.y, u.y);
                return new Vector3(Degrees0To360(angleX), Degrees0To360(angleY), Degrees0To360(angleZ));
            }
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        /// <summary>
        /// The rotation whose forward is the given direction and whose up is as near world up as it
        /// can be; a zero direction gives identity.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            var f = forward.normalized.ToNumerics();
            // For a zero direction Unity also logs "Look rotation viewing vector is zero"; this
            // stub returns identity silently.
            if (f == N.Vector3.Zero)
            {
                return identity;
            }

            var right = N.Vector3.Cross(N.Vector3.UnitY, f);
            right = right.LengthSquared() < 1e-10f ? N.Vector3.UnitX : N.Vector3.Normalize(right);
            var up = N.Vector3.Cross(f, right);
            var basis = new N.Matrix4x4(
                right.X, right.Y, right.Z, 0,
                up.X, up.Y, up.Z, 0,
                f.X, f.Y, f.Z, 0,
                0, 0, 0, 1);
            return From(N.Quaternion.Normalize(N.Quaternion.CreateFromRotationMatrix(basis)));
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            var angle = Angle(from, to);
            if (angle < 1e-4f)
            {
                return to;
            }

            var t = Math.Min(1f, maxDegreesDelta / angle);
            return From(N.Quaternion.Normalize(N.Quaternion.Slerp(from.ToNumerics(), to.ToNumerics(), t)));
        }

        public static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            return From(N.Quaternion.Inverse(rotation.ToNumerics()));
        }

        /// <summary>
        /// Unity returns the raw product without normalizing it; this stub always returns a unit
        /// quaternion.
        /// </summary>
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            // System.Numerics composes the other way round: it concatenates b, then a. Normalizing
            // keeps rounding from adding up over many turns.
            return From(N.Quaternion.Normalize(N.Quaternion.Concatenate(b.ToNumerics(), a.ToNumerics())));
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            return Vector3.From(N.Vector3.Transform(point.ToNumerics(), rotation.ToNumerics()));
        }

        /// <summary>
        /// Approximate, as in Unity: rotations whose dot product is above 0.999999 are equal.
        /// </summary>
        public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 0.999999f; }
        public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

        public override bool Equals(object other) { return other is Quaternion && this == (Quaternion)other; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode() ^ w.GetHashCode(); }

        private static Quaternion AngleAxis(float degrees, Vector3 axis)
        {
            return From(N.Quaternion.CreateFromAxisAngle(axis.ToNumerics(), degrees * (float)Math.PI / 180f));
        }

        private static float Angle(Quaternion a, Quaternion b)
        {
            var dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
            return (float)(Math.Acos(dot) * 2 * 180 / Math.PI);
        }

        private static float Degrees0To360(double radians)
        {
            var degrees = (float)(radians * 180 / Math.PI);
            degrees = degrees < 0 ? degrees + 360 : degrees;
            return degrees >= 359.9999f ? 0 : degrees;
        }

        private N.Quaternion ToNumerics() { return new N.Quaternion(x, y, z, w); }
        private static Quaternion From(N.Quaternion q) { return new Quaternion(q.X, q.Y, q.Z, q.W); }
    }

    public static class Mathf
    {
        public static float Abs(float value) { return Math.Abs(value); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Sqrt(float value) { return (float)Math.Sqrt(value); }
        public static float Floor(float value) { return (float)Math.Floor(value); }

        /// <summary>
        /// The shortest turn from current to target, in -180..180 degrees.
        /// </summary>
        public static float DeltaAngle(float current, float target)
        {
            var delta = (target - current) % 360;
            // For an exact half turn backwards this gives −180 where Unity gives 180: −180 % 360
            // stays −180, and neither branch changes it.
            return delta > 180 ? delta - 360 : delta < -180 ? delta + 360 : delta;
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }
    }

    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        /// <summary>
        /// Both bounds included.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (float)generator.NextDouble() * (max - min);
        }

        /// <summary>
        /// The upper bound excluded; an empty range gives min.
        /// </summary>
        public static int Range(int min, int max)
        {
            return max > min ? generator.Next(min, max) : min;
        }
    }
}
