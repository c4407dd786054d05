/*
 * Performs a zero correction of a device's sensor calibration. ApplyQuickFix first stores the file
 * names and frame rate in fields that fix reads later, so it must be the entry point. It then
 * records a short session with box calibration only at 200 fps and stops it near 10000 frames. It
 * turns every recorded frame into one calibration frame and uses it to zero-adjust the device's
 * single existing sensor calibration. Finally it saves the settings with the new calibration and
 * the original fps, and keeps a one-time backup of the input file.
 */
using BrisaVo.Core.Calibration;
using BrisaVo.Core.Extensions;
using BrisaVo.Core.Models;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.Sessions;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using BrisaVo.SDK.Tools;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Calibration.Sensor;
using System.IO;

namespace EvnoVan
{
    class QuickFix
    {
        private string _fileName = String.Empty;
        private string _outputFileName = String.Empty;
        private int _originalFps;
        private const int MAX_NUMBER_OF_FRAMES_IN_FIX_SESSION = 10000;

        public async Task<bool> ApplyQuickFix(SessionPlayer player, string fileName, string outputFileName, int originalFps)
        {
            _fileName = fileName;
            _outputFileName = outputFileName;
            _originalFps = originalFps;

            // Replace removes every ".mxd" in the path, so "run.mxd" gives "run_calibration.csv".
            // That file is deleted before recording starts.
            var calibrationsFilePath = _fileName.Replace(".mxd", "") + "_calibration.csv";
            if (File.Exists(calibrationsFilePath))
            {
                File.Delete(calibrationsFilePath);
            }

            try
            {
                // Exceptions from recording or from fix, including failed casts of the device
                // settings, end up here and are logged, and the call returns false.
                var result = await recordSessionForFix(player).ConfigureAwait(false);
                return fix(result);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return false;
            }
        }

        private Task<ISession> recordSessionForFix(SessionPlayer player)
        {
            return Task.Run(async () =>
            {
                var device = player.GetSession().Device;

                // These settings change the live device of the current session. The fps change is
                // undone in fix, which writes back _originalFps.
                device.Settings.UseBoxCalibration = true;
                device.Settings.UseSensorCalibration = false;
                device.Settings.BatchModeFps = 200;

                var recorder = player.PrepareToRecord(device, "QFS");
                var session = recorder.Session;

                var recordingTask = recorder.StartRecording();

                var timerTask = Task.Run(async () =>
                {
                    // This is polled once a second, so the count can overshoot by about a second
                    // of frames. At 200 fps, 10000 frames take roughly 50 seconds. A recording that
                    // ends or faults sooner ends the wait too.
                    while (session.FramesCount < MAX_NUMBER_OF_FRAMES_IN_FIX_SESSION && !recordingTask.IsCompleted)
                    {
                        await Task.Delay(1000).ConfigureAwait(false);
                    }
                    // Stop is called whether the frame limit was reached or the recording finished
                    // by itself.
                    player.Stop();
                });

                // Waiting on both tasks lets a fault in the recording propagate to ApplyQuickFix.
                await Task.WhenAll(recordingTask, timerTask);

                return session;
            });
        }

        private bool fix(ISession session)
        {
            var device = session.Device;
            var actualCalibrations = (SensorCalibrationSet)device.Settings.Cal;
            var deviceSettings = device.Settings;

            // The array is sized from the frame count after recording stopped, and each index from
            // 0 to count minus one is read.
            var inputFrames = new IDataFrame[session.FramesCount];
            for (int i = 0; i < inputFrames.Length; i++)
            {
                inputFrames[i] = session.GetFrame(i);
            }
            var curSettings = (EldedexSettings)deviceSettings;
            // The gain and delay come from the current settings. The cast to EldedexSettings
            // throws if the device uses another settings type.
            var calFrame = new CalibrationFrame(inputFrames, CalibrationFrameType.Empty, 0.0, new BrisaVo.SDK.Models.GainDelay()
            {
                Gain = curSettings.Gain,
                Delay = curSettings.Delay
            })
            {
                TimeStamp = DateTime.Now
            };

            // A null Cal returns false before any file is copied or written.
            if (actualCalibrations == null) return false;

            if (actualCalibrations.Calibrations.Count == 1)
            {
                // The existing calibration's frames are zero-adjusted against the new recording
                // for the active mask. The adjusted frames become the new calibration, which keeps
                // the old name.
                var sensorCalibration = new SensorCalibration(
                    new SlopeAnalyzer(actualCalibrations.Calibrations[0].GetCalFrames(), calFrame).AdjustZero(actualCalibrations.ActiveMask)
                                        .AdjustedFrames
                                        .Select(x => x.Frame)
                                        .ToArray())
                {
                    Name = deviceSettings.Cal?.Name
                };
                // ChangeExtension with null strips the extension, so "run.mxd" gives
                // "run_original.mxd". The copy is made only once, so repeated fixes keep the first
                // backup.
                var originalFileName = Path.ChangeExtension(_fileName, null) + "_original" + Path.GetExtension(_fileName);
                if (!File.Exists(originalFileName))
                {
                    File.Copy(_fileName, originalFileName);
                }
                try
                {
                    var newCalibrationSet = new SensorCalibrationSet(sensorCalibration);
                    var calibrationFilePath = _fileName.Replace(".mxd", "") + "_calibration_new.csv";
                    if (File.Exists(calibrationFilePath))
                    {
                        File.Delete(calibrationFilePath);
                    }

                    // After the fix, both box and sensor calibration are enabled, using only the
                    // new set.
                    deviceSettings.Cal = newCalibrationSet;
                    deviceSettings.UseBoxCalibration = true;
                    deviceSettings.UseSensorCalibration = true;
                    // An empty output name means the input file is overwritten.
                    var fileName = _outputFileName.Length > 0 ? _outputFileName : _fileName;
                    // Restore original fps as it maybe changed in a session
                    deviceSettings.BatchModeFps = _originalFps;
                    device.FileName = fileName;
                    // A failure while saving is logged and returns false. The backup copy made
                    // above stays in place.
                    device.Save();
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    return false;
                }
            }
            else
            {
                // With zero or several calibrations nothing is saved: the error is logged and the
                // fix fails.
                try
                {
                    throw new NotSupportedException("Expected one calibration, found " + actualCalibrations.Calibrations.Count + ".");
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
                return false;
            }
            return true;
        }


    }
}
