namespace BrisaVo.Core.Visualization
{
    /// <summary>
    /// Point the 2D map is split into quadrants at. DrawPreferences2D stores it as int; the
    /// numbers are assumed (the grid's three points first, then the three the quadrant drawer
    /// computes). CenterOfMass and CenterOfDevice are the names the preferences use for the
    /// centre of gravity and the device centre.
    /// </summary>
    public enum QuadrantsSplitPoint
    {
        Center,
        Sensor,
        SensorHalfCell,
        CenterOfGravity,
        Box,
        DeviceCenter,
        CenterOfMass = CenterOfGravity,
        CenterOfDevice = DeviceCenter
    }
}
