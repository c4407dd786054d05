/*
 * Exceptions for a wrong acquisition device state; the message always ends with the current state,
 * appended after a space.
 */
namespace BrisaVo.SDK.Exceptions
{
    public class ImproperDeviceStateException : EldedexException
    {
        public ImproperDeviceStateException(AcquisitionDeviceState state) : this("Датчик находится в некорректном состоянии", state) { }

        public ImproperDeviceStateException(string msg, AcquisitionDeviceState state) : base(msg + $" Текущее состояние {state}") { }
    }
}
