/*
 * Thrown by FrameMask on size mismatches; plain Exception, no error code.
 */
using System;

namespace BrisaVo.SDK.Exceptions
{
    public class MxWrongFrameSizeException : Exception
    {
        public MxWrongFrameSizeException(string msg) : base(msg)
        {
        }
    }
}
