// Stand-in for Managed DirectX's Direct3D.PresentParameters (not the real library): the settings
// Painter3D passes to the Device; the stand-in keeps them.
namespace Microsoft.DirectX.Direct3D
{
    public class PresentParameters
    {
        public bool Windowed { get; set; }
        public SwapEffect SwapEffect { get; set; }
        public int BackBufferCount { get; set; }
        public PresentFlag PresentFlag { get; set; }
        public bool EnableAutoDepthStencil { get; set; }
        public DepthFormat AutoDepthStencilFormat { get; set; }
    }
}
