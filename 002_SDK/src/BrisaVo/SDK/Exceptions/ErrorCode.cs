/*
 * Lists the error kinds an exception can carry. Some names are codes alone, and others pair a code
 * with a description.
 */
namespace BrisaVo.SDK.Exceptions
{
    /// <summary>
    /// The kind of an EldedexException.
    /// </summary>
    public enum ErrorCode
    {
        E1000,
        E2002,
        E2003_CONNECT_TO_COM_PORT,
        E2004,
        E2100_NETWORK_DEVICE_SETTINGS_ARE_INCOMPATIBLE,
        E4001_FILE_IS_CORRUPTED,
        EldedexException,
        NoResponseFromDevice,
        SteadyFrameNotFound,
        WrongInput,
        WrongWeight,
        ZeroNotFound
    }
}
