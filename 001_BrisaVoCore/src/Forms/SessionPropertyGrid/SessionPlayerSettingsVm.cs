/*
 * Property-grid page for player settings. The constructor copies eleven values from a
 * SessionPlayerSettings, the grid edits those copies through the attributed properties, and
 * FillModel writes all eleven back onto a model object. Until FillModel runs, edits touch only
 * this object and the model keeps its old values. ModelType names the model class this page reads
 * and writes.
 */
namespace BrisaVo.Core.Forms.SessionPropertyGrid
{
    using System;
    using System.ComponentModel;

    using BrisaVo.Core.SessionPlayers;
    using BrisaVo.SDK.Models;

    /// <summary>
    /// View model for the player settings page, copied from and written back to
    /// SessionPlayerSettings. Palettes and ranges are edited elsewhere.
    /// </summary>
    class SessionPlayerSettingsVm : BasePropertyGridVm
    {
        /// <summary>
        /// Values are copied once, not bound, so later changes to the model do not show in the
        /// grid. The model must not be null.
        /// </summary>
        public SessionPlayerSettingsVm(SessionPlayerSettings model)
        {
            this.ShowCalibrated = model.ShowCalibrated;
            this.PressureUnits = model.PressureUnits;
            this.MeasurementUnits = model.MeasurementUnits;
            this.ZeroNoiseFilter = model.ZeroNoiseFilter;
            this.NoiseNeighbour = model.NoiseNeighbour;
            this.MovingAverageLen = model.MovingAverageLen;
            this.ReplayDelay = model.ReplayDelay;
            this.RealTimeReplay = model.RealTimeReplay;
            this.ReplayForward = model.ReplayForward;
            this.LoopSize = model.LoopSize;
            this.TimedPeriod = model.TimedPeriod;
        }

        /// <summary>
        /// Static, so the model type is available without building an instance.
        /// </summary>
        public static Type ModelType => typeof (SessionPlayerSettings);

        public override string GetName => "Player Settings";

        [Category("Data")]
        [DisplayName("Show Calibrated")]
        [Description("Show calibrated pressure instead of raw values.")]
        public bool ShowCalibrated { get; set; }

        [Category("Data")]
        [DisplayName("Pressure Units")]
        public BrisaVoPressureUnits PressureUnits { get; set; }

        /// <summary>
        /// True means metric lengths; the property name alone does not say which way it goes.
        /// </summary>
        [Category("Data")]
        [DisplayName("Metric Units")]
        [Description("Show lengths in centimetres instead of inches.")]
        public bool MeasurementUnits { get; set; }

        [Category("Filtering")]
        [DisplayName("Zero Noise Filter")]
        public bool ZeroNoiseFilter { get; set; }

        [Category("Filtering")]
        [DisplayName("Noise Neighbours")]
        public int NoiseNeighbour { get; set; }

        [Category("Filtering")]
        [DisplayName("Moving Average Length")]
        public int MovingAverageLen { get; set; }

        [Category("Replay")]
        [DisplayName("Replay Delay")]
        public int ReplayDelay { get; set; }

        [Category("Replay")]
        [DisplayName("Real Time Replay")]
        public bool RealTimeReplay { get; set; }

        [Category("Replay")]
        [DisplayName("Replay Forward")]
        public bool ReplayForward { get; set; }

        [Category("Recording")]
        [DisplayName("Loop Size")]
        public int LoopSize { get; set; }

        /// <summary>
        /// Being unsigned, the grid rejects negative input before the model's own range check is
        /// reached.
        /// </summary>
        [Category("Recording")]
        [DisplayName("Timed Period")]
        [Description("Recording period in seconds, 1 to 300.")]
        public uint TimedPeriod { get; set; }

        /// <summary>
        /// The argument must be a SessionPlayerSettings; its setters throw on a loop size below 1
        /// or a period outside 1 to 300.
        /// </summary>
        public override void FillModel(object model)
            => this.FillPlayerModel((SessionPlayerSettings) model);

        /// <summary>
        /// Properties are written in declaration order, with LoopSize and TimedPeriod last. If one
        /// of those setters throws, the fields assigned before it already hold the new values while
        /// the rest keep the old ones. For example, with LoopSize 0 the first ten values are
        /// written, and TimedPeriod is never reached.
        /// </summary>
        private void FillPlayerModel(SessionPlayerSettings model)
        {
            model.ShowCalibrated = this.ShowCalibrated;
            model.PressureUnits = this.PressureUnits;
            model.MeasurementUnits = this.MeasurementUnits;
            model.ZeroNoiseFilter = this.ZeroNoiseFilter;
            model.NoiseNeighbour = this.NoiseNeighbour;
            model.MovingAverageLen = this.MovingAverageLen;
            model.ReplayDelay = this.ReplayDelay;
            model.RealTimeReplay = this.RealTimeReplay;
            model.ReplayForward = this.ReplayForward;
            model.LoopSize = this.LoopSize;
            model.TimedPeriod = this.TimedPeriod;
        }
    }
}
