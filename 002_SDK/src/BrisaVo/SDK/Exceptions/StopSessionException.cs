/*
 * EldedexException with the fixed message "Stop Exception" and code E1000.
 */
using System;

namespace BrisaVo.SDK.Exceptions
{
    public class StopSessionException : EldedexException
    {
        public StopSessionException() : base("Stop Exception")
        {}
    }
}
