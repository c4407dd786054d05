/*
 * Describes the sensor grid as four fixed 16 by 16 sectors and maps modes to block sizes and
 * channel counts. Sector numbers 0 to 3 key the rectangles that GetBlockLocation, GetBlockPoints
 * and FindBlockIndex work from, while GetSizeForMode and ResolveMode read the size tables in
 * MmodeSizeTables. No field changes after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Configs;

internal sealed class SensorLayout
{
    /// <summary>
    /// Sectors step down 16 rows each and alternate between columns 0 and 16, covering x 0 to 31
    /// and y 0 to 63 without overlap. This instance initializer can use _sectorSize though it is
    /// declared later, since static fields are set before any instance is built.
    /// </summary>
    private readonly Dictionary<int, System.Drawing.Rectangle> _sectors = new Dictionary<int, System.Drawing.Rectangle>
    {
        {
            0,
            new System.Drawing.Rectangle(new System.Drawing.Point(0, 0), _sectorSize)
        },
        {
            1,
            new System.Drawing.Rectangle(new System.Drawing.Point(16, 16), _sectorSize)
        },
        {
            2,
            new System.Drawing.Rectangle(new System.Drawing.Point(0, 32), _sectorSize)
        },
        {
            3,
            new System.Drawing.Rectangle(new System.Drawing.Point(16, 48), _sectorSize)
        }
    };

    private static readonly System.Drawing.Size _sectorSize = new System.Drawing.Size(16, 16);

    /// <summary>
    /// Only modes in the extended size table are accepted; any other throws NotSupportedException.
    /// </summary>
    public System.Drawing.Size GetSizeForMode(BrisaVo.SDK.Devices.Mmode mode)
    {
        var getFrameTypeTable = MmodeSizeTables.GetExtendedModeSizes();

        if (!MmodeSizeTables.GetExtendedModeSizes().ContainsKey(mode))
        {
            throw new NotSupportedException(string.Format("Mode {0} is not supported", mode));
        }

        var size = getFrameTypeTable[mode];
        return size;
    }

    /// <summary>
    /// Lists all 256 points of a sector column by column: for sector 1 the list starts (16, 16),
    /// (16, 17).
    /// </summary>
    public List<System.Drawing.Point> GetBlockPoints(int sectorNumber)
    {
        var location = GetBlockLocation(sectorNumber);
        var list = new List<System.Drawing.Point>();

        for (var i = 0; i < _sectorSize.Width; i++)
        {
            for (var j = 0; j < _sectorSize.Height; j++)
            {
                list.Add(new System.Drawing.Point(i + location.X, j + location.Y));
            }
        }

        return list;
    }

    /// <summary>
    /// An explicit raw mode wins. Otherwise the contact area, for example 32 by 16 sensors giving
    /// 512, is compared with GetArea of each entry in the plain mode table, and Undefined is
    /// returned with a warning when none matches.
    /// </summary>
    public BrisaVo.SDK.Devices.Mmode ResolveMode(int? rawMode, System.Drawing.Size contactSizeInSensors)
    {
        if (rawMode != null)
        {
            return (BrisaVo.SDK.Devices.Mmode) rawMode.Value;
        }

        var totalArea = contactSizeInSensors.Height*contactSizeInSensors.Width;

        foreach (var pair in MmodeSizeTables.GetModeSizes())
        {
            if (totalArea == AreaMath.GetArea(pair.Value))
            {
                return pair.Key;
            }
        }

        LogBridge.LogWarning(string.Format("contactSize = {0} - contact size can't be detected as a sum of 16x16-frames",
            totalArea));

        return BrisaVo.SDK.Devices.Mmode.Undefined;
    }

    public System.Drawing.Point GetBlockLocation(int sectorNumber)
    {
        if (!_sectors.ContainsKey(sectorNumber))
        {
            throw new ArgumentException(string.Format("Not existing sector number passed: {0}", sectorNumber));
        }

        var rectangle = _sectors[sectorNumber];
        var location = rectangle.Location;
        return location;
    }

    /// <summary>
    /// Modes outside the three listed groups throw EldedexException.
    /// </summary>
    public int GetChannelCount(BrisaVo.SDK.Devices.Mmode mode)
    {
        int result;
        switch (mode)
        {
            case BrisaVo.SDK.Devices.Mmode.M1:
            case BrisaVo.SDK.Devices.Mmode.M3:
            case BrisaVo.SDK.Devices.Mmode.M10:
            case BrisaVo.SDK.Devices.Mmode.M12:
                result = 1;
                break;
            case BrisaVo.SDK.Devices.Mmode.M0:
            case BrisaVo.SDK.Devices.Mmode.M2:
            case BrisaVo.SDK.Devices.Mmode.M9:
            case BrisaVo.SDK.Devices.Mmode.M11:
            case BrisaVo.SDK.Devices.Mmode.M23:
            case BrisaVo.SDK.Devices.Mmode.M24:
                result = 2;
                break;
            case BrisaVo.SDK.Devices.Mmode.M18:
            case BrisaVo.SDK.Devices.Mmode.M19:
            case BrisaVo.SDK.Devices.Mmode.M21:
            case BrisaVo.SDK.Devices.Mmode.M22:
                result = 4;
                break;
            default:
                throw new BrisaVo.SDK.Exceptions.EldedexException(
                    string.Format("Mode {0} is not supported by count of sectors determination", mode));
        }

        return result;
    }

    /// <summary>
    /// Throws InvalidOperationException when the point lies in no sector.
    /// </summary>
    public int FindBlockIndex(BrisaVo.SDK.Tools.IPoint point)
    {
        var rect = _sectors.First(s => IsPointInRectangle(s.Value, point));
        var key = rect.Key;
        return key;
    }

    /// <summary>
    /// Left and top edges are inclusive, right and bottom exclusive: (16, 20) falls in sector 1,
    /// not in sector 0, whose Right is 16.
    /// </summary>
    private bool IsPointInRectangle(System.Drawing.Rectangle rect, BrisaVo.SDK.Tools.IPoint point)
    {
        bool result;
        if (rect.Location.X <= point.X && rect.Location.Y <= point.Y && rect.Right > point.X)
        {
            result = rect.Bottom > point.Y;
        }
        else
        {
            result = false;
        }

        var flag = result;
        return flag;
    }
}
