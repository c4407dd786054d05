/*
 * Maps each Mmode to its frame size as width by height. The base table holds six modes. The
 * extended table is built on the first call as a copy of the base table plus eight more modes, and
 * is then cached.
 */
using System.Collections.Generic;
using System.Drawing;

using BrisaVo.SDK.Devices;


namespace BrisaVo.SDK
{

internal static class MmodeSizeTables
{
	private static Dictionary<Mmode, Size> extendedModeSizes;
	private static readonly Size size32x32 = new Size(32, 32);
	private static readonly Size size16x16 = new Size(16, 16);
	private static readonly Size size16x32 = new Size(16, 32);
	private static readonly Size size64x64 = new Size(64, 64);
	private static readonly Size size32x64 = new Size(32, 64);
	private static readonly Size size64x32 = new Size(64, 32);

	private static readonly Dictionary<Mmode, Size> modeSizes = new Dictionary<Mmode, Size>
	{
		{ Mmode.M0, size32x32 },
		{ Mmode.M1, size16x16 },
		{ Mmode.M2, size16x32 },
		{ Mmode.M18, size64x64 },
		{ Mmode.M19, size32x64 },
		{ Mmode.M21, size64x32 }
	};

	/// <summary>
	/// Returns the shared dictionary itself, so a change made by one caller is seen by every later
	/// caller.
	/// </summary>
	public static Dictionary<Mmode, Size> GetModeSizes()
	{
		Dictionary<Mmode, Size> result = modeSizes;

		return result;
	}

	public static Dictionary<Mmode, Size> GetExtendedModeSizes()
	{
		if (extendedModeSizes == null)
		{
			// The copy is taken at first use, so later changes to the base table do not reach it;
			// adding a mode that is already in the base table would make this initializer throw
			// ArgumentException.
			extendedModeSizes = new Dictionary<Mmode, Size>(GetModeSizes())
			{
				{ Mmode.M9, size32x32 },
				{ Mmode.M3, size16x16 },
				{ Mmode.M10, size16x16 },
				{ Mmode.M12, size16x16 },
				{ Mmode.M11, size16x32 },
				{ Mmode.M23, size32x64 },
				{ Mmode.M24, size32x64 },
				{ Mmode.M22, size64x32 }
			};
		}

		Dictionary<Mmode, Size> result = extendedModeSizes;

		return result;
	}
}

}
