/*
 * A value-type act: receivers match its Code against Act.CURRENT_SESSION_WAS_CHANGED and then read
 * Session.
 */
using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.Acts
{
    /// <summary>
    /// Reports the session that became current.
    /// </summary>
    public struct CurrentSessionWasChangedAct : IAct
    {
        /// <summary>
        /// Chaining to this() lets a struct constructor assign the auto-property Session.
        /// </summary>
        public CurrentSessionWasChangedAct(ISession session) : this()
        {
            Session = session;
        }

        public string Code
        {
            get { return Act.CURRENT_SESSION_WAS_CHANGED; }
        }

        public ISession Session { get; private set; }
    }
}
