using System;

namespace BrisaVo.SDK.Exceptions
{
    /// <summary>
    /// Derives from Exception, not EldedexException, so it carries no error code or user message.
    /// </summary>
    public class EldedexPacketReceivedException : Exception
    {
        public EldedexPacketReceivedException(string msg) : base(msg)
        {}
    }
}
