/*
 * Carries the name of the session the user switched to, and Code always returns
 * USER_CHANGED_CURRENT_SESSION so handlers can dispatch on it.
 */
using Microsoft.DirectX.Direct3D;
using BrisaVo.Core.Configs;
using BrisaVo.Core.Devices;
using BrisaVo.Core.State;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Acts
{
    /// <summary>
    /// Action raised when the user changes the current session.
    /// </summary>
    internal struct UserChangedCurrentSessionAct : IAct
    {
        public UserChangedCurrentSessionAct(string e) : this()
        {
        	SessionName = e;
        }

        public string Code
        {
            get { return Act.USER_CHANGED_CURRENT_SESSION; }
        }
        
        /// <summary>
        /// The private setter means the name is fixed once the constructor sets it.
        /// </summary>
        public string SessionName { get; private set; }
    }
}
