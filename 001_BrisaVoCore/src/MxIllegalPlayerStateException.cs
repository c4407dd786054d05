/*
 * Exception that carries only a message.
 */
using System;

namespace BrisaVo.Core
{
    public class MxIllegalPlayerStateException : Exception
    {
        public MxIllegalPlayerStateException(string msg)
            : base(msg)
        {
        }
    }
}
