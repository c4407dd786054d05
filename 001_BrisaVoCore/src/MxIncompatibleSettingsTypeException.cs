/*
 * Exception with a message and, optionally, a wrapped cause.
 */
using System;

namespace BrisaVo.Core
{
    public class MxIncompatibleSettingsTypeException : Exception
    {
        /// <summary>
        /// The caught exception is kept as InnerException.
        /// </summary>
        public MxIncompatibleSettingsTypeException(string msg, Exception e)
            : base(msg, e)
        {
        }

        public MxIncompatibleSettingsTypeException(string msg)
            : base(msg)
        {
        }
    }
}
