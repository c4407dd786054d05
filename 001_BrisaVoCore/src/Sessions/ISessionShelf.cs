using System.Collections.Generic;

namespace BrisaVo.Core.Sessions
{
    /// <summary>
    /// The sessions loaded in the program.
    /// </summary>
    public interface ISessionShelf
    {
        IList<ISession> Get();
    }
}
