/*
 * Holds the layout used to draw a data frame on screen. The screen, the visible part of the frame
 * and a size are fixed at construction. Cell size, font size, frame size, glyph alphabet and pixel
 * buffer are set by callers afterwards. ImageTextDrawer reads UnitDrawSize, FontSize, Alphabet and
 * Screen from it.
 */
using System.Diagnostics;
using System.Drawing;
using BrisaVo.Core.Visualization;

namespace BrisaVo.Core.Painters.Painter2Ds {
internal class ImageVisiblePars {
	/// <summary>
	/// The backing fields are hidden from the debugger, so it shows only the properties.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Rectangle    screen;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Rectangle    visiblePart;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Size         vizSize;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private          Size         size;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private          SizeF        unitDrawSize;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private          int          fontSize;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private          Size         sizeOfDataFrame;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private          Symbol[]     alphabet;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private          byte[]       buffer;

	public ImageVisiblePars(Rectangle visiblePartOfDataFrame, Rectangle screen, Size vizSize) {
		this.visiblePart = visiblePartOfDataFrame;
		this.screen      = screen;
		this.vizSize     = vizSize;
	}

	public Rectangle Screen {
		get { return screen; }
	}

	public Rectangle VisiblePartOfDataFrame {
		get { return visiblePart; }
	}

	public Size VizSize {
		get { return vizSize; }
	}

	public Size Size {
		get { return size; }
		set { size = value; }
	}

	/// <summary>
	/// Pixel size of one data cell, inside which ImageTextDrawer places and centres each label.
	/// </summary>
	public SizeF UnitDrawSize {
		get { return unitDrawSize; }
		set { unitDrawSize = value; }
	}

	/// <summary>
	/// Glyph height in pixels; labels are skipped unless it is strictly less than the cell height.
	/// </summary>
	public int FontSize {
		get { return fontSize; }
		set { fontSize = value; }
	}

	public Size SizeOfDataFrame {
		get { return sizeOfDataFrame; }
		set { sizeOfDataFrame = value; }
	}

	/// <summary>
	/// Glyphs indexed by Symbol.getAlphabetInd. Text drawing also reads entries 0 and 10 to
	/// estimate label width.
	/// </summary>
	public Symbol[] Alphabet {
		get { return alphabet; }
		set { alphabet = value; }
	}

	public byte[] Buffer {
		get { return buffer; }
		set { buffer = value; }
	}
}
}
