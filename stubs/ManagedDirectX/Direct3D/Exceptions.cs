// Stand-in for Managed DirectX's Direct3D exceptions (not the real library): the two Painter3D
// catches. The stand-in throws them for calls made in the wrong state.
using System;

namespace Microsoft.DirectX.Direct3D
{
    public class InvalidCallException : Exception
    {
        public InvalidCallException(string message) : base(message)
        {
        }
    }

    public class DeviceLostException : Exception
    {
        public DeviceLostException(string message) : base(message)
        {
        }
    }
}
