// Stand-in for Managed DirectX's Microsoft.DirectX.Vector3 (not the real library): the vector
// operations that Painter3D calls, computed for real.
using System;

namespace Microsoft.DirectX
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 Empty => new Vector3(0, 0, 0);

        public float Length() => (float) Math.Sqrt(X * X + Y * Y + Z * Z);

        public static float Length(Vector3 source) => source.Length();

        public void Add(Vector3 source)
        {
            X += source.X;
            Y += source.Y;
            Z += source.Z;
        }

        public static Vector3 Add(Vector3 left, Vector3 right) => new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);

        public void Subtract(Vector3 source)
        {
            X -= source.X;
            Y -= source.Y;
            Z -= source.Z;
        }

        public static Vector3 Subtract(Vector3 left, Vector3 right) => new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);

        public void Scale(float scalingFactor) => Multiply(scalingFactor);

        public void Multiply(float s)
        {
            X *= s;
            Y *= s;
            Z *= s;
        }

        public static Vector3 Multiply(Vector3 source, float f) => new Vector3(source.X * f, source.Y * f, source.Z * f);

        /// <summary>A zero vector has no direction and is returned unchanged (Painter3D relies on this).</summary>
        public static Vector3 Normalize(Vector3 source)
        {
            var length = source.Length();
            return length == 0 ? source : Multiply(source, 1 / length);
        }

        internal static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        internal static float Dot(Vector3 a, Vector3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        /// <summary>Component-wise; NaN equals NaN, so a vector can be compared with an all-NaN marker.</summary>
        public override bool Equals(object compare) =>
            compare is Vector3 v && X.Equals(v.X) && Y.Equals(v.Y) && Z.Equals(v.Z);

        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() << 2) ^ (Z.GetHashCode() >> 2);

        public override string ToString() => $"X: {X} Y: {Y} Z: {Z}";
    }
}
