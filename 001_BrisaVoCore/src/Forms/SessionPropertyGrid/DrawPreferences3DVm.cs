/*
 * Lets a property grid edit the settings of a DrawPreferences3D model. The constructor passes the
 * model through the base class, then copies each 3D setting into this object's properties.
 * FillModel writes them back: it casts the model, calls the base FillModel first, then assigns
 * every 3D field. The setters of CellSplitFactor and ZoomCoef ignore non-positive values. The two
 * angle setters reduce their input with the remainder operator. As a result, the model gets back
 * normalised values rather than exactly what was typed.
 */
using BrisaVo.Core.Visualization;
namespace BrisaVo.Core.Forms.SessionPropertyGrid
{
    using System;
    using System.ComponentModel;


    class DrawPreferences3DVm : BaseDrawPreferencesVm
    {
        /// <summary>
        /// Values go through the property setters, so model data is filtered and reduced the same
        /// way as grid edits. For example, a model AngleXY of 370 arrives as 10, and a model
        /// CellSplitFactor of 0 leaves the field at its default of 0.
        /// </summary>
        public DrawPreferences3DVm(DrawPreferences3D model)
            : base(model)
        {
            this.AngleZ = model.AngleZ;
            this.Flip = model.Flip;
            this.DrawGrid = model.DrawGrid;
            this.AngleXy = model.AngleXY;
            this.CellSplitFactor = model.CellSplitFactor;
            this.Filled = model.Filled;
            this.ScaleFactor = model.ScaleFactor;
            this.UseInterpolation = model.UseInterpolation;
            this.ZoomCoef = model.ZoomCoef;
            this.ZoomMinUnit = model.ZoomMinUnit;
            this.UseBlur = model.UseBlur;
            this.BlurCoefficient = model.BlurCoefficient;
        }

        /// <summary>
        /// Names the model type this view model wraps, the same type the constructor and FillModel
        /// expect.
        /// </summary>
        public static Type ModelType => typeof (DrawPreferences3D);

        public override string GetName => "3D Draw Settings";

        [TypeConverter(typeof (PropertyClassConverter))]
        [Category("View")]
        [Description("Whether or not the picture should be flipped")]
        [DisplayName("Flip Picture")]
        public bool Flip { get; set; }

        [TypeConverter(typeof (PropertyClassConverter))]
        [Category("Appearance")]
        [Description("Whether or not the grid between cells should be drawn")]
        [DisplayName("Display Grid")]
        public bool DrawGrid { get; set; }

        [DisplayName("Data Scale Factor")]
        [Description("Scales the height of data peaks")]
        [Category("Appearance")]
        public double ScaleFactor { get; set; }

        [DisplayName("Fill Drawing")]
        [TypeConverter(typeof (PropertyClassConverter))]
        [Category("Appearance")]
        [Description("Filling mode. True - fill each cell with the corresponding color, false - draw only a wire frame.")
        ]
        public bool Filled { get; set; }

        [Category("Appearance")]
        [Description("Number of cells each cell should be split to.")]
        [DisplayName("Cell Split Factor")]
        public int CellSplitFactor
        {
            get { return this.cellSplitFactor; }
            set
            {
                // A zero or negative value is dropped silently and the previous value stays. Until
                // a positive value is assigned, the backing field holds the int default of 0.
                if (value > 0)
                {
                    this.cellSplitFactor = value;
                }
            }
        }

        [Category("Appearance")]
        [TypeConverter(typeof (PropertyClassConverter))]
        [Description(
            "When drawing, interpolate pressure value for every pixel according to the distance to the nearest cells."
            )]
        [DisplayName("Use Interpolation")]
        public bool UseInterpolation { get; set; }

        [Description(
            "Angle between the OXY projection of the camera position and the central axis of the sensor which is parallel to width side. Angle is measured in degrees in range [0, 360]."
            )]
        [DisplayName("Rotate angle")]
        [Category("View")]
        public int AngleXy
        {
            get { return this.angleXy; }
            // The C# remainder keeps the sign of its input, so results lie between -359 and 359.
            // For example, 370 becomes 10, 360 becomes 0, and -30 stays -30.
            set { this.angleXy = value % 360; }
        }

        [Category("View")]
        [DisplayName("View angle Z")]
        [Description(
            "Angle between the sensor plane and the axis passing through the camera position and through the sensor center."
            )]
        public int AngleZ
        {
            get { return this.angleZ; }
            // Same reduction with 90, giving results between -89 and 89. For example, 90 becomes 0
            // and 100 becomes 10.
            set { this.angleZ = value % 90; }
        }

        [Description("Zoom Coefficient")]
        [Browsable(false)]
        [DisplayName("Zoom Value")]
        [Category("View")]
        public double ZoomCoef
        {
            get { return this.zoomCoef; }
            set
            {
                // Non-positive input is ignored, and so is NaN, because NaN > 0 is false. The
                // field keeps its earlier value, which is 0 before any valid assignment.
                if (value > 0)
                {
                    this.zoomCoef = value;
                }
            }
        }

        [DisplayName("Zoom Step")]
        [Description("Step of zoom in/zoom out functions")]
        [Category("Appearance")]
        public double ZoomMinUnit { get; set; }

        [TypeConverter(typeof (PropertyClassConverter))]
        [DisplayName("Use Blur")]
        [Category("Appearance")]
        [Description("Apply gaussian blur for pressure for each cell.")]
        public bool UseBlur { get; set; }

        [Description("Value of gaussian blur")]
        [Category("Appearance")]
        [DisplayName("Blur Value")]
        public double BlurCoefficient { get; set; }

        /// <summary>
        /// A model of any other type makes the cast throw InvalidCastException before anything is
        /// written.
        /// </summary>
        public override void FillModel(object model)
            => this.FillDrawModel((DrawPreferences3D) model);

        private void FillDrawModel(DrawPreferences3D model)
        {
            // The base fields are written before the 3D-specific fields.
            base.FillModel(model);
            model.AngleZ = this.AngleZ;
            model.Flip = this.Flip;
            model.DrawGrid = this.DrawGrid;
            model.AngleXY = this.AngleXy;
            model.CellSplitFactor = this.CellSplitFactor;
            model.Filled = this.Filled;
            model.ScaleFactor = this.ScaleFactor;
            model.UseInterpolation = this.UseInterpolation;
            model.ZoomCoef = this.ZoomCoef;
            model.ZoomMinUnit = this.ZoomMinUnit;
            model.UseBlur = this.UseBlur;
            model.BlurCoefficient = this.BlurCoefficient;
        }

        /// <summary>
        /// Backing fields exist only for the properties whose setters validate or reduce input; the
        /// rest are auto-properties.
        /// </summary>
        private int cellSplitFactor;

        private int angleXy;

        private int angleZ;

        private double zoomCoef;
    }
}
