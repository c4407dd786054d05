/*
 * Exception with a message and, optionally, a wrapped cause.
 */
using System;

namespace BrisaVo.Core
{
    public class MxWrongDeviceSizeException : Exception
    {
        /// <summary>
        /// The caught exception is kept as InnerException.
        /// </summary>
        public MxWrongDeviceSizeException(string msg, Exception e)
            : base(msg, e)
        {
        }

        public MxWrongDeviceSizeException(string msg)
            : base(msg)
        {
        }
    }
}
