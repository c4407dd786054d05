using System.Collections.Generic;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Sessions
{
    /// <summary>
    /// Holds a session's processed data and, when recorded, its raw data; frames handed to the
    /// store are routed into them.
    /// </summary>
    public interface ISessionStore
    {
        ISessionData Data { get; }

        /// <summary>
        /// Unprocessed frames; may be null, or the same object as Data.
        /// </summary>
        ISessionData DataRaw { get; }

        /// <summary>
        /// Takes over the data of another store.
        /// </summary>
        void AcceptStore(ISessionStore store);

        void AcceptFrames(IEnumerable<IDataFrame> frames);
    }
}
