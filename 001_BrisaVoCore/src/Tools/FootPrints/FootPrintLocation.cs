/*
 * Holds a footprint result as a list of rectangles plus an empty flag, built only through the
 * static factories. It can be turned into a frame mask that covers every rectangle.
 */
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Tools.FootPrints
{
    public class FootPrintLocation
    {
        /// <summary>
        /// The private constructor makes callers use the factories, which set IsEmpty and Areas
        /// together.
        /// </summary>
        private FootPrintLocation()
        {
        }

        public bool IsEmpty { get; private set; }
        
        public IList<Rectangle> Areas { get; private set; }

        public static FootPrintLocation Empty()
        {
            // An empty location still has an empty area list, so ToMask returns a mask with
            // nothing set.
            var location = new FootPrintLocation {IsEmpty = true};
            location.Areas = new List<Rectangle>();
            return location;
        }

        public static FootPrintLocation Create(IList<Rectangle> areas)
        {
            var location = new FootPrintLocation {IsEmpty = false};
            // The caller's list is stored as given, so later changes to it show up here.
            location.Areas = areas;
            return location;
        }

        public static FootPrintLocation Create(Rectangle area)
        {
            var location = new FootPrintLocation {IsEmpty = false};
            location.Areas = new List<Rectangle> {area};
            return location;
        }
        
        /// <summary>
        /// Sets every pixel inside each area; overlapping areas just set the same pixels again. The
        /// area (2, 3, 2, 2) sets (2,3), (3,3), (2,4) and (3,4).
        /// </summary>
        public FrameMask ToMask(Size size)
        {
            var mask = new FrameMask(size);
            foreach (var area in Areas)
            {
                for (int x = 0; x < area.Width; x++)
                {
                    for (int y = 0; y < area.Height; y++)
                    {
                        mask.Set(area.X + x, area.Y + y, true);
                    }
                }
            }

            return mask;
        }
    }
}
