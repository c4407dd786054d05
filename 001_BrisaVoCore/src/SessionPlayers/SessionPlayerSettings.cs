/*
 * Holds the replay and display options of a session player: noise filtering, replay delay and
 * direction, moving average length, pressure units, raw and calibrated color palettes with their
 * threshold ranges, record type, loop size, timer period, length units and chart type. Objects
 * come from one of three constructors: the parameterless one with defaults, the serialization one
 * that reads the keys GetObjectData writes, or the copy one behind CloneSettings. Setting
 * PressureUnits rescales the calibrated palette and range, so each constructor assigns the units
 * before those objects exist, and they keep their given values. The LoopSize and TimedPeriod
 * setters throw on out-of-range values, including values being loaded.
 */
using System;
using BrisaVo.Core.Visualization;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.Core.SessionPlayers
{
    [SerializationGuid("2FEF3872-EBBC-45c7-8EB6-2F94A8AF1EEB")]
    [SerializationVersion(1)]
    public class SessionPlayerSettings : AbstractSettings
    {
        /// <summary>
        /// Defaults for a new player; TimedPeriod 30 and LoopSize 1 sit inside the ranges their
        /// setters accept.
        /// </summary>
        public SessionPlayerSettings()
        {
            ZeroNoiseFilter = false;
            NoiseNeighbour = 2;
            ReplayDelay = 50;
            RealTimeReplay = true;
            ReplayForward = true;
            MovingAverageLen = 1;
            // This runs while PaletteCal and RangeCal are still null, so the setter's
            // null-conditional calls do nothing; moving it below them would run the rescaling on
            // the new defaults.
            PressureUnits = BrisaVoPressureUnits.MilimetersOfMercury;
            PaletteRaw = new GammaPalette();
            PaletteCal = new GammaPalette();
            // Both ranges start at zero with no practical upper bound.
            RangeRaw = new ThresholdRange(0d, double.MaxValue);
            RangeCal = new ThresholdRange(0d, double.MaxValue);
            RecordType = RecordType.Dynamic;
            LoopSize = 1;
            TimedPeriod = 30u;
            MeasurementUnits = true;
            ChartType = ChartTypes.AveragePressure;
            ShowCalibrated = true;
        }

        /// <summary>
        /// Reads values by key, and handles older data by falling back to legacy keys or to fixed
        /// defaults when a key is missing.
        /// </summary>
        protected SessionPlayerSettings(MxSerializationInfo e) : base(e)
        {
            // Backward grace
            bool contains = e.ContainsName("ZeroNoiseFilter");
            if (contains)
            {
                ZeroNoiseFilter = e.GetBoolean("ZeroNoiseFilter");
            }
            else
            {
                ZeroNoiseFilter = e.GetBoolean("ReplayRetranslateUsePrefilter");
            }
            // These keys keep their ReplayRetranslate names because GetObjectData writes under the
            // same names.
            NoiseNeighbour = e.GetInt32("ReplayRetranslateNoiseNeighbour");
            ReplayDelay = e.GetInt32("ReplayRetranslateLag");
            // ReplayForward is not stored, so every loaded object starts replaying forward.
            ReplayForward = true;
            // Backward grace
            bool replayRetranslateRealTime = e.ContainsName("ReplayRetranslateRealTime");
            if (replayRetranslateRealTime)
            {
                RealTimeReplay = e.GetBoolean("ReplayRetranslateRealTime");
            }
            else
            {
                RealTimeReplay = e.GetBoolean("ReplayRetranslateOriginalFrequency");
            }
            MovingAverageLen = e.GetInt32("ReplayMovingAverageLen");
            // This is assigned before the palettes load, so, as in the default constructor, the
            // stored palette and range values are not rescaled.
            PressureUnits = (BrisaVoPressureUnits) e.GetInt32("PressureUnits");
            PaletteRaw = (ColorPalette) e.GetValue("PaletteRaw");
            // A palette that is not a GammaPalette is replaced by one built from its MinValue and
            // MaxValue, so both palettes end up as GammaPalette after loading.
            bool colorPaletteRaw = !(PaletteRaw is GammaPalette);
            if (colorPaletteRaw)
            {
                PaletteRaw = new GammaPalette(PaletteRaw.MinValue, PaletteRaw.MaxValue, 1, false);
            }
            PaletteCal = (ColorPalette) e.GetValue("PaletteCal");
            bool colorPaletteCal = !(PaletteCal is GammaPalette);
            if (colorPaletteCal)
            {
                PaletteCal = new GammaPalette(PaletteCal.MinValue, PaletteCal.MaxValue, 1, false);
            }
            // Any exception while reading the range, such as one from a missing key, falls back to
            // the calibrated palette's bounds; this is why the palettes are read first.
            try { RangeCal = (ThresholdRange) e.GetValue("RangeCal"); }
            catch (Exception)
            {
                RangeCal = new ThresholdRange(PaletteCal.MinValue, PaletteCal.MaxValue);
            }
            try { RangeRaw = (ThresholdRange) e.GetValue("RangeRaw"); }
            catch (Exception)
            {
                RangeRaw = new ThresholdRange(PaletteRaw.MinValue, PaletteRaw.MaxValue);
            }

            // A missing Type key yields the enum's underlying value 0; the stored int is narrowed
            // through byte before the cast.
            RecordType = (RecordType) (e.ContainsName("Type") ? (byte) e.GetInt32("Type") : 0);
            // A stored value below 1 makes the LoopSize setter throw out of this constructor.
            LoopSize = e.ContainsName("LoopSize") ? e.GetInt32("LoopSize") : 1;
            // The value goes through the TimedPeriod setter, so a stored 0 or a value above 300
            // also throws here.
            TimedPeriod = e.Get("TimedPeriod", 30u);
            MeasurementUnits = e.Get("MeasurementUnits", true);
            ShowCalibrated = e.Get("ShowCalibrated", true);
            ChartType = e.ContainsName("ChartType") ? (ChartTypes) e.GetValue("ChartType") : ChartTypes.AveragePressure;
        }

        /// <summary>
        /// Copies every property, taking palettes and ranges through getCopy and GetCopy rather
        /// than assigning them directly; PressureUnits is set first, so nothing is rescaled.
        /// </summary>
        protected SessionPlayerSettings(SessionPlayerSettings e)
        {
            PressureUnits = e.PressureUnits;
            MovingAverageLen = e.MovingAverageLen;
            ZeroNoiseFilter = e.ZeroNoiseFilter;
            NoiseNeighbour = e.NoiseNeighbour;
            PaletteRaw = e.PaletteRaw.getCopy();
            PaletteCal = e.PaletteCal.getCopy();
            ReplayDelay = e.ReplayDelay;
            ReplayForward = e.ReplayForward;
            RealTimeReplay = e.RealTimeReplay;
            RangeRaw = e.RangeRaw.GetCopy();
            RangeCal = e.RangeCal.GetCopy();
            RecordType = e.RecordType;
            LoopSize = e.LoopSize;
            TimedPeriod = e.TimedPeriod;
            MeasurementUnits = e.MeasurementUnits;
            ChartType = e.ChartType;
            ShowCalibrated = e.ShowCalibrated;
        }

        public bool ZeroNoiseFilter { get; set; }
        public int NoiseNeighbour { get; set; }
        public bool ShowCalibrated { get; set; }
        public int ReplayDelay { get; set; }
        public bool RealTimeReplay { get; set; }
        public bool ReplayForward { get; set; }

        /// <summary>
        /// Values of zero or below are stored as 1, so setting -5 or 0 gives 1 and setting 3 gives
        /// 3.
        /// </summary>
        public int MovingAverageLen
        {
            get { return _MovingAverageLen; }
            set { _MovingAverageLen = value <= 0 ? 1 : value; }
        }
        private int _MovingAverageLen;

        /// <summary>
        /// Converting units rescales only the calibrated values. With a multiplier of 2 from the
        /// old to the new units, a calibrated palette spanning 0 to 100 becomes 0 to 200 and
        /// RangeCal is scaled by 2, while PaletteRaw and RangeRaw stay unchanged.
        /// </summary>
        public BrisaVoPressureUnits PressureUnits
        {
            get { return _PressureUnits; }
            set
            {
                var oldUnits = _PressureUnits;
                _PressureUnits = value;
                var conv = new UnitsConverter();
                var mult = conv.GetMultiplier(oldUnits, _PressureUnits);
                PaletteCal?.setRange(PaletteCal.MinValue*mult, PaletteCal.MaxValue*mult);
                RangeCal?.ScaleBy(mult);
            }
        }
        private BrisaVoPressureUnits _PressureUnits;

        public ColorPalette PaletteRaw { get; set; }
        public ColorPalette PaletteCal { get; set; }
        public ThresholdRange RangeCal { get; set; }
        public ThresholdRange RangeRaw { get; set; }
        public RecordType RecordType { get; set; }

        /// <summary>
        /// Rejects values below 1 with an EldedexSerializationException, whether the value is set
        /// from code or while loading.
        /// </summary>
        public int LoopSize
        {
            get { return _LoopSize; }
            set
            {
                bool loopSizeLessOne = value < 1;
                if (loopSizeLessOne)
                {
                    throw new EldedexSerializationException(Strings.LoopSizeExceptionMessage);
                }
                _LoopSize = value;
            }
        }
        private int _LoopSize;

        /// <summary>
        /// Accepts 1 to 300 inclusive: 300 is stored, 301 throws with the limit in the message, and
        /// 0 throws with a separate message.
        /// </summary>
        public uint TimedPeriod
        {
            get { return _TimePeriod; }
            set { if (value > 300u) { throw new EldedexSerializationException(
                                          string.Format(Strings.TimerExceptionMessage, 300u)); }
                  if (value == 0u) { throw new EldedexSerializationException(
                      Strings.TimerLessExceptionMessage); }
                  _TimePeriod = value; }
        }
        private uint _TimePeriod;

        public bool MeasurementUnits { get; set; }
        /// <summary>
        /// Returns 1.0 when MeasurementUnits is true, the case labelled SmLabel, and 2.54
        /// otherwise, the inches case of GetMeasurementUnitLabel.
        /// </summary>
        public double GetMeasurementUnitRatio() { return MeasurementUnits ? 1.0 : 2.54; }

        public string GetMeasurementUnitLabel()
        {
            string res;
            if (MeasurementUnits)
            {
                res = Strings.SmLabel;
            } else
            {
                res = Strings.InchesLabel;
            }
            return res;
        }

        public ChartTypes ChartType { get; set; }

        /// <summary>
        /// Returns a new object built by the copy constructor.
        /// </summary>
        public override AbstractSettings CloneSettings()
        {
            var res = new SessionPlayerSettings(this);
            return res;
        }

        /// <summary>
        /// Writes the base data first, then each value under the key the serialization constructor
        /// reads; ReplayForward is not written.
        /// </summary>
        public override void GetObjectData(MxSerializationInfo e)
        {
            base.GetObjectData(e);
            e.AddValue("ZeroNoiseFilter", ZeroNoiseFilter);
            e.AddValue("ReplayRetranslateNoiseNeighbour", NoiseNeighbour);
            e.AddValue("ReplayRetranslateLag", ReplayDelay);
            e.AddValue("ReplayRetranslateRealTime", RealTimeReplay);
            e.AddValue("ReplayMovingAverageLen", MovingAverageLen);
            e.AddValue("PressureUnits", (int) PressureUnits);
            e.AddValue("PaletteRaw", PaletteRaw);
            e.AddValue("PaletteCal", PaletteCal);
            e.AddValue("RangeRaw", RangeRaw);
            e.AddValue("RangeCal", RangeCal);
            // Stored as an int and read back through a byte cast, so only values that fit in a
            // byte round-trip unchanged.
            e.AddValue("Type", (int) RecordType);
            e.AddValue("LoopSize", LoopSize);
            e.AddValue("TimedPeriod", TimedPeriod);
            e.AddValue("MeasurementUnits", MeasurementUnits);
            e.AddValue("ChartType", (int) ChartType);
            e.AddValue("ShowCalibrated", ShowCalibrated);
            e.AddValue("RealTimeReplay", true);
            e.WriteApplicationVersion();
        }
    }
}
