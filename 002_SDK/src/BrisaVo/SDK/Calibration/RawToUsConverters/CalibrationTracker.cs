/*
 * Keeps calibration trace tables for pixel (59, 17) and writes them out as a tab-separated text
 * table. Each PointTracker maps raw to us and us to psi, keeping the first value stored for each
 * key. Save takes the first two trackers in the static list and follows the raw→us→psi chain for
 * each raw value. It writes one row for every raw value that either tracker holds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace BrisaVo.SDK.Calibration.RawToUsConverters
{
    public static class CalibrationTracker
    {
        /// <summary>
        /// Save treats index 0 as the "New" columns and index 1 as the "Old" columns.
        /// </summary>
        static readonly List<PointTracker> PointTracks = new List<PointTracker>();

        public static void NewSession()
        {
        }

        public static void TrackUsToPsi(int x, int y, ushort us, ushort psi)
        {
        }

        public static void Save()
        {
            // With fewer than two trackers there is nothing to compare, so no file is written.
            if (PointTracks.Count < 2) return;
            var sb = new System.Text.StringBuilder("Raw\tUs New\tPsi New (a)(b)\tUs Old\tPsi Old (a)(b)");
            sb.AppendLine();
            var pt1 = PointTracks[0];
            var pt2 = PointTracks[1];
            // Raw values from 0 to 29999 are scanned, so larger keys never reach the output.
            for (int i = 0; i < 30000; i++)
            {
                if (pt1.HasRaw(i) || pt2.HasRaw(i))
                {
                    var s = $"{i}";
                    if (pt1.HasRaw(i))
                    {
                        s += $"\t{pt1.GetUs(i)}\t{pt1.GetPsi(i)}";
                    }
                    else
                    {
                        // Three tabs take the place of the first tracker's missing us and psi
                        // cells.
                        s += "\t\t\t";
                    }
                    if (pt2.HasRaw(i))
                    {
                        s += $"\t{pt2.GetUs(i)}\t{pt2.GetPsi(i)}";
                    }
                    else
                    {
                        s += "";
                    }
                    sb.AppendLine(s);
                }
            }
            File.WriteAllText(@"C:\Users\sample.user\Desktop\test-configs\working-directory\Write.txt", sb.ToString());
        }

        public static void TrackRawTous(Point point, ushort raw, ushort us)
        {
        }
    }
    public class PointTracker
    {
        public PointTracker() { }
        public Dictionary<ushort, ushort> UsToPsi = new Dictionary<ushort, ushort>();
        public Dictionary<ushort, ushort> RawToUs = new Dictionary<ushort, ushort>();
        public void TrackUsToPsi(int x, int y, ushort us, ushort psi)
        {
            // Only this one pixel is recorded, and a repeated us keeps its first psi.
            if (x == 59 && y == 17)
            {
                if (!UsToPsi.ContainsKey(us))
                {
                    UsToPsi.Add(us, psi);
                }
            }
        }

        public void TrackRawToUs(Point point, ushort raw, ushort us)
        {
            if (point.X == 59 && point.Y == 17)
            {
                if (!RawToUs.ContainsKey(raw))
                {
                    RawToUs.Add(raw, us);
                }
            }
        }
        public bool HasRaw(int raw)
        {
            // Convert.ToUInt16 throws OverflowException for values below 0 or above 65535.
            var rawUs = Convert.ToUInt16(raw);
            return RawToUs.ContainsKey(rawUs);
        }
        public ushort GetUs(int raw)
        {
            var rawUs = Convert.ToUInt16(raw);
            // This throws KeyNotFoundException when raw is absent, so call HasRaw first.
            return RawToUs[rawUs];
        }
        public ushort GetPsi(int raw)
        {
            var rawUs = Convert.ToUInt16(raw);
            // This chains the two lookups. For example, raw 100 maps to us 40, and if 40 has no
            // psi entry the result is 0.
            var us = RawToUs[rawUs];
            return UsToPsi.ContainsKey(us) ? UsToPsi[us] : (ushort)0;
        }
    }
}
