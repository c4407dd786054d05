// Stand-in for Managed DirectX's Direct3D.CustomVertex (not the real library): the one vertex
// layout Painter3D uses, 16 bytes (three floats and a packed ARGB colour).
using System.Runtime.InteropServices;

namespace Microsoft.DirectX.Direct3D
{
    public static class CustomVertex
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct PositionColored
        {
            public float X;
            public float Y;
            public float Z;
            public int Color;
        }
    }
}
