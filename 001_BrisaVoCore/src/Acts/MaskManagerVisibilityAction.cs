using Microsoft.DirectX.Direct3D;
using BrisaVo.Core.Configs;
using BrisaVo.Core.Devices;
using BrisaVo.Core.State;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Acts
{
    /// <summary>
    /// Action used to change the visibility state of the mask manager.
    /// </summary>
    internal struct MaskManagerVisibilityAction : IAct
    {
        /// <summary>
        /// Chains to the default constructor so the auto-property can be assigned inside a struct
        /// constructor.
        /// </summary>
        public MaskManagerVisibilityAction(bool e) : this()
        {
        	Visible = e;
        }

        public string Code
        {
            get { return Act.MASK_MANAGER_VISIBILITY_CHANGED; }
        }

        /// <summary>
        /// True to show the mask manager, false to hide it.
        /// </summary>
        public bool Visible { get; private set; }
    }
}
