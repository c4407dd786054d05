using System;
using System.ComponentModel;
using System.Diagnostics;
using BrisaVo.Core.Visualization;

namespace BrisaVo.Core.Forms.SessionPropertyGrid
{
	/// <summary>
	/// Property-grid model for 2D drawing preferences. Most range setters ignore bad input silently
	/// instead of throwing, so a rejected edit just keeps the previous value.
	/// </summary>
	internal class DrawPreferences2DVm : BaseDrawPreferencesVm
	{
		private int rotateDegree;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool flip;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool drawGrid;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool drawCenterOfGravity;

		private int brushSize;

		private int gravityHistoryLength;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool drawQuadrants;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private QuadrantsSplitPoint splitPoint;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool useInterpolation;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool drawText;

		private double zoomCoef;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double zoomMinUnit;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool useBlur;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double blurCoefficient;

		public static Type ModelType
		{
			get
			{
				return typeof(DrawPreferences2D);
			}
		}

		public override string GetName
		{
			get
			{
				return f.fv(1192168788);
			}
		}

		/// <summary>
		///     Angle of viewing (in degrees) from the initial position
		/// </summary>
		[Category("View")]
		[DisplayName("View Angle")]
		[Description("Angle of viewing (in degrees) from the initial position")]
		public int RotateDegree
		{
			get
			{
				int result = rotateDegree;
				return result;
			}
			set
			{
				// Values that are not multiples of 90 are ignored. Accepted values are normalised
				// into 0..270: 450 becomes 90, and -90 becomes 270, because C# % keeps the sign of
				// the dividend.
				if (value % 90 == 0)
				{
					rotateDegree = value % 360;
					if (rotateDegree < 0)
					{
						rotateDegree += 360;
					}
				}
			}
		}

		/// <summary>
		///     Whether or not the picture should be fliped
		/// </summary>
		[Category("View")]
		[Description("Whether or not the picture should be flipped")]
		[DisplayName("Flip Picture")]
		[TypeConverter(typeof(PropertyClassConverter))]
		public bool Flip
		{
			get
			{
				return flip;
			}
			set
			{
				flip = value;
			}
		}

		/// <summary>
		///     Whether or not the grid between the cells should be drawn
		/// </summary>
		[TypeConverter(typeof(PropertyClassConverter))]
		[Category("Appearance")]
		[DisplayName("Display Grid")]
		[Description("Whether or not the grid between cells should be drawn")]
		public bool DrawGrid
		{
			get
			{
				return drawGrid;
			}
			set
			{
				drawGrid = value;
			}
		}

		/// <summary>
		///     Whether or not the center of pressure should be drawn
		/// </summary>
		[Description("Whether or not the center of pressure should be drawn")]
		[DisplayName("Display Center of Pressure")]
		[Category("Center of pressure")]
		[TypeConverter(typeof(PropertyClassConverter))]
		public bool DrawCenterOfGravity
		{
			get
			{
				return drawCenterOfGravity;
			}
			set
			{
				drawCenterOfGravity = value;
			}
		}

		/// <summary>
		///     Size of a brush for the center of pressure
		/// </summary>
		[Description("Size of a brush for the center of pressure")]
		[DisplayName("Indication Size")]
		[Category("Center of pressure")]
		public int BrushSize
		{
			get
			{
				int result = brushSize;
				return result;
			}
			set
			{
				// Zero or negative values are dropped, so the field keeps its previous value. At
				// construction that means 0 if the stored value is not positive.
				if (value > 0)
				{
					brushSize = value;
				}
			}
		}

		/// <summary>
		///     Number of the frames the center of pressure is displayed for
		/// </summary>
		[Category("Center of pressure")]
		[DisplayName("History Length")]
		[Description("Number of frames the center of pressure is displayed for")]
		public int GravityHistoryLength
		{
			get
			{
				int result = gravityHistoryLength;
				return result;
			}
			set
			{
				// Same rule as BrushSize: only positive lengths are stored, and everything else is
				// ignored.
				if (value > 0)
				{
					gravityHistoryLength = value;
				}
			}
		}

		/// <summary>
		///     Whether or not the quadrants should be drawn
		/// </summary>
		[TypeConverter(typeof(PropertyClassConverter))]
		[Description("Whether or not the quadrants should be drawn")]
		[DisplayName("Display Quadrants")]
		[Category("Quadrants settings")]
		public bool DrawQuadrants
		{
			get
			{
				return drawQuadrants;
			}
			set
			{
				drawQuadrants = value;
			}
		}

		/// <summary>
		///     What  type of devision need to apply for splitting quadrants.
		/// </summary>
		[DisplayName("Quadrants Split Point")]
		[Description("What type of devision need to be apply for splitting quadrants")]
		[TypeConverter(typeof(QuadrantsSplitPointConverter))]
		[Category("Quadrants settings")]
		public QuadrantsSplitPoint SplitPoint
		{
			get
			{
				return splitPoint;
			}
			set
			{
				splitPoint = value;
			}
		}

		/// <summary>
		///     When drawing, interpolate pressure value for each pixel according to the distance to the closest cell.
		/// </summary>
		[Description("When drawing, interpolate pressure value for every pixel according to the distance to the nearest cell.")]
		[DisplayName("Use Interpolation")]
		[Category("Appearance")]
		[TypeConverter(typeof(PropertyClassConverter))]
		public bool UseInterpolation
		{
			get
			{
				return useInterpolation;
			}
			set
			{
				useInterpolation = value;
			}
		}

		/// <summary>
		///     Draw Pressure value for each cell
		/// </summary>
		[TypeConverter(typeof(PropertyClassConverter))]
		[Category("Appearance")]
		[DisplayName("Display Pressure Values")]
		[Description("Draw pressure value for each cell")]
		public bool DrawText
		{
			get
			{
				return drawText;
			}
			set
			{
				drawText = value;
			}
		}

		/// <summary>
		///     Zoom Coefficient
		/// </summary>
		[Category("View")]
		[Browsable(false)]
		[DisplayName("Zoom Value")]
		[Description("Zoom Coefficient")]
		public double ZoomCoef
		{
			get
			{
				double result = zoomCoef;
				return result;
			}
			set
			{
				// Zero, negative and NaN values are all ignored, since NaN > 0 is false. The
				// property is hidden from the grid, so it changes only in code.
				if (value > 0.0)
				{
					zoomCoef = value;
				}
			}
		}

		/// <summary>
		///     Step of zooming in / zooming out functions
		/// </summary>
		[Description("Step of zoom in/zoom out functions")]
		[DisplayName("Zoom Step")]
		[Category("Appearance")]
		public double ZoomMinUnit
		{
			get
			{
				return zoomMinUnit;
			}
			set
			{
				// Not range-checked, unlike the zoom coefficient, so a zero or negative step
				// passes through to the settings.
				zoomMinUnit = value;
			}
		}

		/// <summary>
		///     Apply blur effect of pressure for each cell
		/// </summary>
		[Description("Apply gaussian blur for pressure for each cell.")]
		[Category("Appearance")]
		[DisplayName("Use Blur")]
		[TypeConverter(typeof(PropertyClassConverter))]
		public bool UseBlur
		{
			get
			{
				return useBlur;
			}
			set
			{
				useBlur = value;
			}
		}

		/// <summary>
		///     Blur effect value
		/// </summary>
		[Category("Appearance")]
		[Description("Value of gaussian blur")]
		[DisplayName("Blur Value")]
		public double BlurCoefficient
		{
			get
			{
				return blurCoefficient;
			}
			set
			{
				blurCoefficient = value;
			}
		}

		/// <summary>
		/// The base constructor runs first with the same settings object. Values the setters reject
		/// here leave the fields at their defaults.
		/// </summary>
		public DrawPreferences2DVm(DrawPreferences2D e)
			: base(e)
		{
			RotateDegree = e.RotateDegree;
			Flip = e.Flip;
			DrawGrid = e.DrawGrid;
			DrawCenterOfGravity = e.DrawCenterOfGravity;
			BrushSize = e.BrushSize;
			GravityHistoryLength = e.GravityHistoryLength;
			DrawQuadrants = e.DrawQuadrants;
			SplitPoint = e.SplitPoint;
			UseInterpolation = e.UseInterpolation;
			DrawText = e.DrawText;
			ZoomCoef = e.ZoomCoef;
			ZoomMinUnit = e.ZoomMinUnit;
			UseBlur = e.UseBlur;
			BlurCoefficient = e.BlurCoefficient;
		}

		public override void FillModel(object e)
		{
			FillDrawModel((DrawPreferences2D)e);
		}

		private void FillDrawModel(DrawPreferences2D e)
		{
			// The base values are written first; the 2D-specific values follow.
			base.FillModel(e);
			e.RotateDegree = RotateDegree;
			e.Flip = Flip;
			e.DrawGrid = DrawGrid;
			e.DrawCenterOfGravity = DrawCenterOfGravity;
			e.BrushSize = BrushSize;
			e.GravityHistoryLength = GravityHistoryLength;
			e.DrawQuadrants = DrawQuadrants;
			e.SplitPoint = SplitPoint;
			e.UseInterpolation = UseInterpolation;
			e.DrawText = DrawText;
			e.ZoomCoef = ZoomCoef;
			e.ZoomMinUnit = ZoomMinUnit;
			e.UseBlur = UseBlur;
			e.BlurCoefficient = BlurCoefficient;
		}
	}
}
