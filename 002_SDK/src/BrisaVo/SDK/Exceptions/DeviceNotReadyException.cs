namespace BrisaVo.SDK.Exceptions {
    public class DeviceNotReadyException : EldedexException {
        /// <summary>
        /// This only passes the given message on to EldedexException.
        /// </summary>
        public DeviceNotReadyException(string msg) : base(msg) { }
    }
}
