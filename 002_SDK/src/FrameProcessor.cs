/*
 * Runs the calibration chain over one frame. With box calibration on, the frame is box-calibrated
 * and, when the settings carry a calibration, masked. With sensor calibration also on, it is
 * creep-compensated if asked, sensor-calibrated, and optionally turned into force. Every frame,
 * calibrated or not, then gets the detected units and is passed to ClipToRange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Configs;

internal sealed class FrameProcessor : BrisaVo.SDK.Api.IFrameProcessor
{
    private readonly FrameCalibrator _frameCalibrator;
    private readonly FrameMaskApplier _maskApplier;
    private readonly BrisaVo.SDK.Calibration.Creep.Compensators.ICreepCompensator _calibrationCreep;
    private readonly BrisaVo.SDK.Devices.DeviceSettings _calibrationSetup;
    private readonly double _frameRate;
    private readonly double _temperature;
    private readonly FrameClipper _frameClipper;
    private readonly BrisaVo.SDK.Models.BrisaVoDataUnits _deviceDataType;

    public FrameProcessor(BrisaVo.SDK.Devices.DeviceSettings setup, double frameRate, double temperature)
    {
        // The units and the creep compensator come from the settings as they are at construction.
        // Flags such as UseBoxCalibration are read again on every Process call.
        _deviceDataType = new FrameTypeDetector().Detect(setup);
        _calibrationSetup = setup;
        _frameRate = frameRate;
        _temperature = temperature;
        _frameCalibrator = new FrameCalibrator();
        _maskApplier = new FrameMaskApplier();
        _frameClipper = new FrameClipper();
        var compensatorFactory = new CreepCompensatorFactory();
        _calibrationCreep = compensatorFactory.CreateCompensator(setup?.Cal);
    }

    public void Process(BrisaVo.SDK.Models.IDataFrame frame)
    {
        if (_calibrationSetup.UseBoxCalibration)
        {
            _frameCalibrator.ApplyCalibration(frame, _calibrationSetup);
            var cal = _calibrationSetup.Cal;
            if (cal != null)
            {
                _maskApplier.ApplyMask(frame, cal.ActiveMask);
                if (_calibrationSetup.UseSensorCalibration)
                {
                    // Creep compensation runs before sensor calibration, so it acts on the
                    // box-calibrated, masked values.
                    if (_calibrationSetup.UseCreepCompensation)
                    {
                        _calibrationCreep.Compensate(frame);
                    }

                    // A frame of the calibration's size is calibrated as it is. A frame of any
                    // other size is calibrated against the part of the calibration at
                    // FrameLocation.
                    if (frame.Width == cal.Size.Width && frame.Height == cal.Size.Height)
                    {
                        cal.calibrate(frame);
                    }
                    else
                    {
                        cal.calibrate(frame, _calibrationSetup.FrameLocation);
                    }

                    if (_calibrationSetup.UseArea)
                    {
                        if (cal.AreaFrame != null)
                        {
                            cal.CalculateForce(frame, _calibrationSetup.FrameLocation);
                        }
                        else
                        {
                            // Without an area frame, each sensel gets an equal share of the
                            // physical area. A 400 by 300 plate read as 40 by 30 sensels gives
                            // 120000 / 40 / 30 = 100.
                            cal.CalculateForce(frame, _calibrationSetup.FrameLocation,
                                (float) ((_calibrationSetup.DevicePhysSize.Width *
                                          _calibrationSetup.DevicePhysSize.Height)/
                                         _calibrationSetup.DeviceSize.Width)/
                                _calibrationSetup.DeviceSize.Height);
                        }
                    }
                }
            }
        }

        frame.Units = _deviceDataType;
        _frameClipper.ClipToRange(frame, _frameRate, _temperature);
    }

    public BrisaVo.SDK.Models.IDataFrame ProcessNew(BrisaVo.SDK.Models.IDataFrame frame)
    {
        // The clone, not the frame passed in, goes through Process and is returned.
        var dataFrame = frame.Clone();
        Process(dataFrame);
        var result = dataFrame;
        return result;
    }
}
