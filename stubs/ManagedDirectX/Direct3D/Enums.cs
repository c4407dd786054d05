// Stand-in for Managed DirectX's Direct3D enumerations (not the real library): only the members
// Painter3D uses. The numbers are the stand-in's own; flags get distinct bits.
using System;

namespace Microsoft.DirectX.Direct3D
{
    public enum DeviceType { Hardware }

    [Flags]
    public enum CreateFlags { SoftwareVertexProcessing = 1 }

    public enum SwapEffect { Copy }

    [Flags]
    public enum PresentFlag { LockableBackBuffer = 1 }

    public enum DepthFormat { D16 }

    public enum FillMode { WireFrame, Solid }

    public enum ShadeMode { Gouraud }

    public enum Cull { None }

    [Flags]
    public enum VertexFormats { Position = 1, Diffuse = 2 }

    [Flags]
    public enum Usage { None = 0, WriteOnly = 1 }

    public enum Pool { Default }

    [Flags]
    public enum LockFlags { None = 0 }

    public enum TransformType { Projection }

    [Flags]
    public enum ClearFlags { Target = 1, ZBuffer = 2 }

    public enum PrimitiveType { LineStrip, TriangleStrip }
}
