/*
 * Renders frames and masks to bitmap files. Every Save overload ends in the collection overload.
 * That overload has Image2D draw the frame with the current palette and mask overlays into a fixed
 * area. It then writes the result as a .bmp, named by the current tick count, into the given
 * folder. The palette is kept between calls: it starts at 0–10, and the autoScale overload
 * replaces it, so later saves keep the last scaled range.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using BrisaVo.Core.Painters.Painter2Ds;
using BrisaVo.SDK.Models;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Visualization;

namespace BrisaVo.Core.Tools
{
	internal class ImageManager : IImageManager
	{
		private readonly Rectangle _zoomSize;
		private readonly Image2D _image2Ds;
		private GammaPalette _palette;

		public ImageManager()
		{
			int coef = 35;
			// The render area is 64 by 32 cells at 35 pixels per cell, i.e. 2240 by 1120 pixels,
			// matching the ZoomCoef passed below.
			_zoomSize = new Rectangle(0, 0, 64 * coef, 32 * coef);
			var d2 = new DrawPreferences2D() {ZoomCoef = coef, UseInterpolation = false, DrawText = true, DrawGrid = true, UseBlur = false};
			_image2Ds = new Image2D(d2);
			_palette = new GammaPalette(0, 10, 1, false);
		}

		public void Save(IDataFrame frame, string path)
		{
			Save(frame, null, path);
		}

		public void Save(FrameMask mask, string path)
		{
			var saveMask = new DrawnMask(mask, Color.OrangeRed,DrawnMask.FEET_PRINT) { Active = true };
			// A mask alone is drawn over an empty frame of its size in the footprint overlay
			// colour, without rescaling the palette.
			Save(new Frame(mask.Size), saveMask, path, false);
		}

		public void Save(IDataFrame frame, DrawnMask mask, string path, bool autoScale)
		{
			if (autoScale)
			{
				// The palette top is the frame's peak in scaled units, but at least 2; e.g. a raw
				// peak of 300 at Scale 100 gives 3.
				double maxValue = frame.GetArray().Max(i => i) / (double) frame.Scale;
				maxValue = Math.Max(maxValue, 2);
				_palette = new GammaPalette(0, maxValue, 1, false);
			}

			Save(frame, new DrawnMaskCollection(mask), path);
		}

		public void Save(IDataFrame frame, DrawnMaskCollection masks, string path)
		{
			Image2DData data = _image2Ds.PrepareBitmap(frame, _palette, null, masks, _zoomSize, 0);
			SaveImageToFile(data, path);
		}

		private void SaveImageToFile(Image2DData data, string path)
		{
			// The file name is the tick count of DateTime.Now, so names in one folder sort by save
			// time.
			string fileName = DateTime.Now.Ticks + ".bmp";
			string savePath = Path.Combine(path, fileName);
			data.Bitmap.Save(savePath);
		}
	}
}
