/*
 * Wraps a FrameMask as an active DrawnMask with the given color and name.
 */
using System.Drawing;
using BrisaVo.SDK.Models;
using BrisaVo.Core.Masks;

namespace BrisaVo.Core.Extensions
{
	public static class MaskExtension
	{
		public static DrawnMask Convert(this FrameMask mask, Color color, string name)
		{
			var drawnMask = new DrawnMask(mask, color, name)
			{
				Active = true
			};
			return drawnMask;
		}
	}
}
