/*
 * Writes each masked data-frame value as text into a pixel buffer, one label per grid cell. Setup
 * fixes a unit multiplier. DrawPressure then walks the frame under the chosen flip and rotation
 * and scales each value. drawText formats, fits, centres and prints each label glyph by glyph,
 * using the cell size, font size, alphabet and screen bounds from ImageVisiblePars. Setup must run
 * before DrawPressure.
 */
using BrisaVo.Core.Visualization;
using BrisaVo.SDK;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Painters.Painter2Ds {
internal class ImageTextDrawer {
	private readonly IUnitsConverter converter;
	/// <summary>
	/// Multiplier from the configured data units to pressure units; it stays 0 until Setup runs.
	/// </summary>
	private          double          _mult;

	public ImageTextDrawer() {
		converter = SdkServiceLocator.UnitsConverter();
	}

	public void Setup(BrisaVoDataUnits inputUnits, BrisaVoPressureUnits outputUnits) {
		_mult = converter.GetMultiplier(inputUnits, outputUnits);
	}

	public void DrawPressure(byte[] BUFFER, IDataFrame frame, FrameMask mask, ImageVisiblePars p, DrawPreferences2D draw) {
		if (frame == null) {
			return;
		}

		const double partOfPart = 0.05;
		var          drawSize   = p.UnitDrawSize;
		// Every label is shifted down by 5% of a cell's height, so a cell 40 pixels tall gives
		// drawHalf 2.
		var          drawHalf   = (int)(partOfPart * drawSize.Height);

		// from (0, 0), byte order: from top to down and from left to right
		int width  = frame.Width;
		int height = frame.Height;
		int i, j, row, col;
		// Combines unit conversion with the frame's scale as _mult / Scale, so with _mult 2 and
		// Scale 10 a raw 50 draws as 10.0. If Setup never ran, _mult is 0, so with a positive
		// Scale every value becomes 0 and nothing is drawn.
		double mult = 1d / (frame.Scale / _mult);
		// Each branch maps the destination cell (col, row) to a source cell, and the mask is
		// tested at that source cell. A RotateDegree other than 0, 90, 180 or 270 draws nothing.
		if (draw.Flip) {
			if (draw.RotateDegree == 0) {
				for (i = 0; i < height; i++)
					for (j = 0; j < width; j++)
						if (mask == null || mask.Get(width - j - 1, i)) {
							var v = mult * frame.Get(width - j - 1, i);
							drawText(BUFFER, (int)(j * drawSize.Width), (int)(i * drawSize.Height + drawHalf), v, p);
						}
			} else if (draw.RotateDegree == 180) {
				for (row = 0; row < height; row++)
					for (col = 0; col < width; col++)
						if (mask == null || mask.Get(col, height - row - 1)) {
							var v = mult * frame.Get(col, height - row - 1);
							drawText(BUFFER, (int)(col * drawSize.Width), (int)(row * drawSize.Height + drawHalf), v, p);
						}
			} else if (draw.RotateDegree == 90) {
				// For 90 and 270 the loop row becomes the horizontal cell index and col the
				// vertical one, so the drawn grid is height cells wide and width cells tall.
				for (row = 0; row < height; row++)
					for (col = 0; col < width; col++)
						if (mask == null || mask.Get(width - col - 1, height - row - 1)) {
							var v = mult * frame.Get(width - col - 1, height - row - 1);
							drawText(BUFFER, (int)(row * drawSize.Width), (int)(col * drawSize.Height + drawHalf), v, p);
						}
			} else if (draw.RotateDegree == 270) {
				for (row = 0; row < height; row++)
					for (col = 0; col < width; col++)
						if (mask == null || mask.Get(col, row)) {
							var v = mult * frame.Get(col, row);
							drawText(BUFFER, (int)(row * drawSize.Width), (int)(col * drawSize.Height + drawHalf), v, p);
						}
			}
		} else {
			if (draw.RotateDegree == 0) {
				for (row = 0; row < height; row++)
					for (col = 0; col < width; col++)
						if (mask == null || mask.Get(col, row)) {
							var v = mult * frame.Get(col, row);
							drawText(BUFFER, (int)(col * drawSize.Width), (int)(row * drawSize.Height + drawHalf), v, p);
						}
			} else if (draw.RotateDegree == 180) {
				for (row = 0; row < height; row++)
					for (col = 0; col < width; col++)
						if (mask == null || mask.Get(width - col - 1, height - row - 1)) {
							var v = mult * frame.Get(width - col - 1, height - row - 1);
							drawText(BUFFER, (int)(col * drawSize.Width), (int)(row * drawSize.Height + drawHalf), v, p);
						}
			} else if (draw.RotateDegree == 90) {
				for (row = 0; row < height; row++)
					for (col = 0; col < width; col++)
						if (mask == null || mask.Get(col, height - row - 1)) {
							var v = mult * frame.Get(col, height - row - 1);
							drawText(BUFFER, (int)(row * drawSize.Width), (int)(col * drawSize.Height + drawHalf), v, p);
						}
			} else if (draw.RotateDegree == 270) {
				for (row = 0; row < height; row++)
					for (col = 0; col < width; col++)
						if (mask == null || mask.Get(width - col - 1, row)) {
							var v = mult * frame.Get(width - col - 1, row);
							drawText(BUFFER, (int)(row * drawSize.Width), (int)(col * drawSize.Height + drawHalf), v, p);
						}
			}
		}
	}

	/// <summary>
	/// Prints d centred in the cell whose top-left pixel is (pos0, pos1), or skips it when it is
	/// too small or does not fit.
	/// </summary>
	private void drawText(byte[] buffer, int pos0, int pos1, double d, ImageVisiblePars p) {
		// Zero, negatives and anything under 0.001 get no label.
		if (d < 0.001) {
			return;
		}

		int vizWidth  = (int)p.UnitDrawSize.Width;
		int vizHeight = (int)p.UnitDrawSize.Height;

		// Below 1000 one decimal place is shown (12.34 gives "12.3"), and from 1000 up the value
		// is truncated to an integer (1234.9 gives "1234").
		string str = d < 1000 ? d.ToString("F1") : ((int)d).ToString();

		var    chars = p.Alphabet;
		// The width is estimated with every character as wide as alphabet entry 0, except one
		// space measured as entry 10, so Alphabet needs at least 11 entries.
		var    one   = chars[0].getWidth();
		var    space = chars[10].getWidth();
		int    numWidth;
		if (str.Contains(" ")) {
			numWidth = (str.Length - 1) * one + space;
		} else {
			numWidth = str.Length * one;
		}

		// The label must be strictly narrower than the cell and the font strictly shorter than it.
		// With a space, one retry uses the value rounded to an integer. The height test is
		// unchanged on retry, so a font at least as tall as the cell hides every label.
		if (numWidth >= vizWidth || p.FontSize >= vizHeight) {
			if (str.Contains(" ")) {
				str      = ((int)(d + 0.5)).ToString();
				numWidth = str.Length * one;
			}

			if (numWidth >= vizWidth || p.FontSize >= vizHeight) {
				return;
			}
		}

		// Centres the label in the cell: with cell width 40 and four 6-pixel glyphs (24 px), pos0
		// moves right by 8.
		pos0 += (vizWidth - numWidth) / 2;
		pos1 += (vizHeight - p.FontSize) / 2;

		// Each glyph is found by its character and drawn within the screen bounds, then pos0
		// advances by that glyph's own width rather than the estimate.
		foreach (var t in str) {
			int charIndex = Symbol.getAlphabetInd(t);
			var c         = chars[charIndex];
			c.PrintSymbol(buffer, p.Screen.Width, p.Screen.Height, pos0, pos1);
			pos0 += c.getWidth();
		}

	}
}
}
