// Stand-in for Managed DirectX's Microsoft.DirectX.Matrix (not the real library): the two
// left-handed camera matrices that Painter3D builds, computed for real (row vectors, as Direct3D).
using System;

namespace Microsoft.DirectX
{
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        /// <summary>Perspective projection; fieldOfViewY in radians, depth mapped to 0..1 between the planes.</summary>
        public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
        {
            var yScale = (float) (1 / Math.Tan(fieldOfViewY / 2));
            var depth = zfarPlane - znearPlane;
            return new Matrix
            {
                M11 = yScale / aspectRatio,
                M22 = yScale,
                M33 = zfarPlane / depth,
                M34 = 1,
                M43 = -znearPlane * zfarPlane / depth
            };
        }

        /// <summary>View matrix looking from cameraPosition at cameraTarget with the given up direction.</summary>
        public static Matrix LookAtLH(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            var zAxis = Vector3.Normalize(Vector3.Subtract(cameraTarget, cameraPosition));
            var xAxis = Vector3.Normalize(Vector3.Cross(cameraUpVector, zAxis));
            var yAxis = Vector3.Cross(zAxis, xAxis);
            return new Matrix
            {
                M11 = xAxis.X, M12 = yAxis.X, M13 = zAxis.X,
                M21 = xAxis.Y, M22 = yAxis.Y, M23 = zAxis.Y,
                M31 = xAxis.Z, M32 = yAxis.Z, M33 = zAxis.Z,
                M41 = -Vector3.Dot(xAxis, cameraPosition),
                M42 = -Vector3.Dot(yAxis, cameraPosition),
                M43 = -Vector3.Dot(zAxis, cameraPosition),
                M44 = 1
            };
        }
    }
}
