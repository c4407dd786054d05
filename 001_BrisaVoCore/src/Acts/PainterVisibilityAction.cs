using Microsoft.DirectX.Direct3D;
using BrisaVo.Core.Configs;
using BrisaVo.Core.Devices;
using BrisaVo.Core.State;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Acts
{
    /// <summary>
    /// Action used to change the visibility state of an <see cref="IEldedexPainter"/>.
    /// </summary>
    internal struct PainterVisibilityAction : IAct
    {
        /// <summary>
        /// Both values must be set here; the setters are private, so they cannot change after
        /// construction.
        /// </summary>
        public PainterVisibilityAction(string e, bool x) : this()
        {
        	PainterName = e;
        	Visible = x;
        }

        public string Code
        {
            get { return Act.PAINTER_VISIBILITY_CHANGED; }
        }

        /// <summary>
        /// Identifies which painter the visibility change applies to.
        /// </summary>
        public string PainterName { get; private set; }

        public bool Visible { get; private set; }
    }
}
