/*
 * Runs a data frame through a fixed chain of in-place steps. The constructor builds the helpers
 * once, including a creep compensator from the device calibration. Process applies box calibration
 * when it is enabled. If a calibration is also present, it then masks inactive sensels, optionally
 * compensates creep, and optionally applies sensor calibration and converts to the chosen pressure
 * unit. Thresholding is applied last.
 */
using BrisaVo.SDK.Calibration.Creep.Compensators;
using BrisaVo.SDK.Calibration.Creep.Sources;
using BrisaVo.SDK.Creep;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration
{
    /// <summary>
    /// Processes a frame. E.g. filters out noise, applies calibration, etc
    /// </summary>
    class FrameProcessor : IFrameProcessor
    {
        readonly Box.BoxCalibrationApplier boxCalibration;
        readonly ActiveMaskEraser activeMaskEraser;
        readonly ICreepCompensator creepCompensator;
        readonly UnitsConverter unitsConverter;
        readonly ThresholdController thresholdController;
        readonly DeviceSettings deviceSettings;
        readonly ThresholdRange thresholdRange;
        readonly BrisaVoPressureUnits pressureUnit;

        public FrameProcessor(DeviceSettings deviceSettings, ThresholdRange tr, BrisaVoPressureUnits pressureUnit)
        {
            this.deviceSettings = deviceSettings;
            this.thresholdRange = tr;
            this.pressureUnit = pressureUnit;

            this.boxCalibration = new Box.BoxCalibrationApplier();
            this.activeMaskEraser = new ActiveMaskEraser();
            this.unitsConverter = new UnitsConverter();
            this.thresholdController = new ThresholdController();

            CreepCompensatorFactory factory = new CreepCompensatorFactory();
            // The compensator is built only once, from whatever calibration the settings hold at
            // construction, with a DummyDiagnosticRecorder as its recorder.
            this.creepCompensator = factory.Create(deviceSettings?.Cal, new DummyDiagnosticRecorder());
        }

        /// <summary>
        /// Transforms raw data into calibrated data using the sensel calibration.
        /// </summary>
        public void Process(IDataFrame frame)
        {
            if (this.deviceSettings.UseBoxCalibration)
            {
                this.boxCalibration.Apply(frame, this.deviceSettings);

                ISensorCalibration cal = this.deviceSettings.Cal;
                if (cal != null)
                {
                    // Masking comes first, so creep compensation and calibration both work on the
                    // already erased frame.
                    this.activeMaskEraser.Erase(frame, cal.ActiveMask);

                    if (this.deviceSettings.UseCreepCompensation)
                        this.creepCompensator.Compensate(frame);

                    if (this.deviceSettings.UseSensorCalibration)
                    {
                        // A frame matching the calibration size is calibrated directly; any other
                        // size is calibrated with FrameLocation passed along.
                        if (frame.Width == cal.Size.Width && frame.Height == cal.Size.Height)
                            cal.calibrate(frame);
                        else
                            cal.calibrate(frame, this.deviceSettings.FrameLocation);

                        // Conversion runs only after sensor calibration, so frames without it keep
                        // the values the earlier steps left.
                        this.unitsConverter.Convert(frame, this.pressureUnit);
                    }
                }
            }

            // Thresholding sits outside every condition, so it runs on every frame, even with box
            // calibration off.
            this.thresholdController.Apply(frame, this.thresholdRange);
        }

  }
}
