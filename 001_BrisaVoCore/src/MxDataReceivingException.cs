/*
 * Exception that carries only a message.
 */
using System;

namespace BrisaVo.Core
{
    public class MxDataReceivingException : Exception
    {
        public MxDataReceivingException(string msg)
            : base(msg)
        {
        }
    }
}
