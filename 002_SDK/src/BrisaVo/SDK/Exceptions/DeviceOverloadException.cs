/*
 * Thrown with a fixed message when the sensor is overloaded at measurement start.
 */
namespace BrisaVo.SDK.Exceptions
{
    public class DeviceOverloadException : EldedexException
    {
        public DeviceOverloadException() : base("При старте измерения датчик перегружен!") { }
    }
}
