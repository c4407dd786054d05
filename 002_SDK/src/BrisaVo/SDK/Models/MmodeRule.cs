/*
 * Answers questions about streaming modes and the connectors a frame is assembled from: the frame
 * size of a mode, the mode for an id or a pixel count, the connector count of a mode, and which
 * connector tile holds a point. Size lookups go through FrameSize. Connector lookups use a fixed
 * table of four 16x16 tiles at (0,0), (16,16), (0,32) and (16,48), which alternate between the
 * left and right halves of a 32-wide, 64-tall area.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Tools;

namespace BrisaVo.SDK.Models
{
    internal class MmodeRule
    {
        private static readonly Size size = new Size(16, 16);

        /// <summary>   номер разъема - координаты</summary>
        private readonly Dictionary<int, Rectangle> connectors = new Dictionary<int, Rectangle>
        {
            {0, new Rectangle(new Point(0, 0), size)},
            {1, new Rectangle(new Point(16, 16), size)},
            {2, new Rectangle(new Point(0, 32), size)},
            {3, new Rectangle(new Point(16, 48), size)}
        };

        public Size GetFrameSizeBeforeTransformation(Mmode mmode)
        {
            var dic = FrameSize.GetAllSizes();

            // An unsupported mode throws NotSupportedException rather than returning an empty
            // size.
            if (!FrameSize.GetAllSizes().ContainsKey(mmode))
            {
                throw new NotSupportedException($"Не поддерживается размерность стрима моды {mmode}");
            }

            var size = dic[mmode];
            return size;
        }

        /// <summary>
        /// получить МОДУ по идентификатору разъема или по размеру
        /// </summary>
        /// <param name="mid">Если Null - попробует определить моду по размеру</param>
        /// <param name="size">Берет только, когда MID нул</param>
        public Mmode ParseMmode(int? mid, Size size)
        {
            Mmode outputMmode;

            // When an id is given, it is cast directly to Mmode and size is not consulted.
            if (mid != null)
            {
                outputMmode = (Mmode) mid;
            }
            else
            {
                // Only the pixel count is compared, so the orientation of size plays no part; the
                // first key size whose Capacity() equals it wins, and no match logs a warning and
                // returns Mmode.Undefined.
                var capacity = size.Height*size.Width;

                foreach (var mmode in FrameSize.GetKeySizes())
                {
                    if (capacity == mmode.Value.Capacity())
                    {
                        outputMmode = mmode.Key;
                        return outputMmode;
                    }
                }

                Logger.Warning($"Не удалось определить МОДУ по размерности {capacity} пикселей");
                outputMmode = Mmode.Undefined;
            }

            return outputMmode;
        }

        public Point GetConnectorStartPoint(int connectNo)
        {
            // Valid connector numbers are 0 to 3; any other number throws ArgumentException.
            if (!connectors.ContainsKey(connectNo))
            {
                throw new ArgumentException($"Llегальный номер разъема - {connectNo}");
            }

            var rect = connectors[connectNo];
            var point = rect.Location;

            return point;
        }

        public int GetConnectorsCount(Mmode mmode)
        {
            // Modes not listed here, Mmode.Undefined among them, throw EldedexException.
            switch (mmode)
            {
                case Mmode.M1:
                case Mmode.M3:
                case Mmode.M10:
                case Mmode.M12:
                    return 1;
                case Mmode.M0:
                case Mmode.M2:
                case Mmode.M9:
                case Mmode.M11:
                case Mmode.M23:
                case Mmode.M24:
                    return 2;
                case Mmode.M18:
                case Mmode.M19:
                case Mmode.M21:
                case Mmode.M22:
                    return 4;
                default:
                    throw new EldedexException($"Не известное число разъемов для моды {mmode}");
            }
        }

        public int GetConnectorNo(IPoint point)
        {
            // First throws InvalidOperationException when no tile holds the point, e.g. (20, 5),
            // while (20, 20) yields connector 1.
            var connector = connectors.First(pair => acceptablePoint(pair.Value, point));
            var connectNo = connector.Key;
            return connectNo;
        }

        private bool acceptablePoint(Rectangle connectorRect, IPoint point)
        {
            // Left and top edges are inclusive and right and bottom edges exclusive, so a point at
            // x = 16 belongs to the tile that starts at 16, not the one that ends there.
            var acceptable = connectorRect.Location.X <= point.X && connectorRect.Location.Y <= point.Y &&
                             connectorRect.Right > point.X &&
                             connectorRect.Bottom > point.Y;

            return acceptable;
        }
    }
}
