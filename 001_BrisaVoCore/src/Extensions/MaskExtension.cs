using System.Drawing;
using BrisaVo.App.Masks;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Extensions
{
	public static class MaskExtension
	{
		/// <summary>
		/// The returned mask is always marked active.
		/// </summary>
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
