/*
 * Turns two corner points into the smallest rectangle that holds both.
 */
using System;
using System.Drawing;

namespace BrisaVo.Core.Extensions
{
	public static class PointExtension
	{
		public static Rectangle GetRectangle(this Point start, Point end)
		{
			// The +1 counts both ends, so (5,2) and (3,7) give X 3, Y 2, width 3 and height 6.
			var rectangle = new Rectangle(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y), Math.Abs(start.X - end.X) + 1, Math.Abs(start.Y - end.Y) + 1);
			return rectangle;
		}
	}
}
