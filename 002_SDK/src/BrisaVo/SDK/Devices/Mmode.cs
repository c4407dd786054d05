namespace BrisaVo.SDK.Devices
{
    /// <summary>
    /// The plate's measuring mode, sent to the device as its number (M%03d) and stored as an int.
    /// Mn is n; the value of Undefined is assumed.
    /// </summary>
    public enum Mmode
    {
        Undefined = -1,
        M0 = 0,
        M1 = 1,
        M2 = 2,
        M3 = 3,
        M9 = 9,
        M10 = 10,
        M11 = 11,
        M12 = 12,
        M18 = 18,
        M19 = 19,
        M21 = 21,
        M22 = 22,
        M23 = 23,
        M24 = 24
    }
}
