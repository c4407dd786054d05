/*
 * A value-type act whose Code is Act.SESSION_LIST_WAS_CHANGED; receivers read Sessions.
 */
using System.Collections.Generic;
using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.Acts
{
    /// <summary>
    /// Reports the new list of loaded sessions.
    /// </summary>
    public struct SessionListWasChangedAct : IAct
    {
        /// <summary>
        /// Only the list reference is kept, so later changes the sender makes to that list are seen
        /// by receivers.
        /// </summary>
        public SessionListWasChangedAct(IList<ISession> sessions) : this()
        {
            Sessions = sessions;
        }

        public string Code
        {
            get { return Act.SESSION_LIST_WAS_CHANGED; }
        }

        public IList<ISession> Sessions { get; private set; }
    }
}
