/*
 * Exception that carries only a message.
 */
using System;

namespace BrisaVo.Core
{
    public class MxSessionTooLargeException : Exception
    {
        public MxSessionTooLargeException(string msg)
            : base(msg)
        {
        }
    }
}
