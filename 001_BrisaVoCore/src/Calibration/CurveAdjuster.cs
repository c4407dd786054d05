/*
 * Runs one calibration curve adjustment over an observable list of calibration pairs and edits
 * that list in place. It first tries a shortcut that turns the first creep pair into a port pair
 * and drops the port pair with the lowest pressure; if that applies, nothing else runs. Otherwise
 * a SlopeAnalyzer built from the creep and port pairs and the first touch pair recomputes the
 * frames, using an optional mask frame as the zero frame. The list is then replaced with the
 * analyzer's output, the user may save a session holding a defect map, and the list ends sorted by
 * type, then pressure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BrisaVo.Core.Devices;
using BrisaVo.Core.Files;
using BrisaVo.Core.Localization;
using BrisaVo.Core.Models;
using BrisaVo.Core.Sessions;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Devices;

namespace BrisaVo.Core.Calibration
{
    internal class CurveAdjuster
    {
    	public CurveAdjuster()
        {

        }

        public void Adjust(ObservableCollection<CalibrationPair> pairs, IEldedexDevice device)
        {
            // When the shortcut applies, AdjustCreepFrame has already sorted the list, so
            // returning here skips the analysis, the dialogs and the final sort.
            if (AdjustCreepFrame(pairs))
            {
                return;
            }

            var zeroFrame = GetZeroFrame(pairs);

            var analyzer = new SlopeAnalyzer(
                pairs.Where(p => p.Type == CalibrationFrameType.CREEP || p.Type == CalibrationFrameType.PORT),
                pairs.FirstOrDefault(p => p.Type == CalibrationFrameType.TOUCH));

            var result = analyzer.AdjustZero(zeroFrame);

            // Clearing and then re-adding lets observers of the collection see the analyzer's
            // frames replace the old ones.
            pairs.Clear();

            result.AdjustedFrames.ForEach(pairs.Add);

            var save = MessageBox.Show(result + Environment.NewLine + string.Format(Lang.zh_Hans_CN.LangForm.Calibration_SavePairss_2, result.ActiveSenselCount) + 
                                       Lang.zh_Hans_CN.LangForm.Calibration_SavePairss_4, 
                                       Lang.zh_Hans_CN.LangForm.Calibration_SavePairs, 
                                       MessageBoxButtons.YesNo) == DialogResult.Yes;
            
            if (save)
            {
                var sfd = new SaveFileDialog
                {
                    DefaultExt = Lang.zh_Hans_CN.LangForm.Calibration_SavePairss_3,
                    Filter = Lang.zh_Hans_CN.LangForm.Calibration_SavePairss_1,
                    RestoreDirectory = true
                };

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    var firstFrame = result.NewFirstFrame;

                    // The saved frame copies size, gain and delay from the analyzer's new first
                    // frame, then marks each defective point with the value 1000.
                    var newCal = new Frame(firstFrame.Size, DateTime.Now, new GainDelay { Gain = firstFrame.Gain, Delay = firstFrame.Delay });

                    foreach (var point in analyzer.DefectivePoints)
                    {
                        newCal.Set(point.X, point.Y, 1000);
                    }
                    
                    // The session wraps the real device and the current build version, and the
                    // Session built from it is written to the chosen file.
                    var sessionData = new SessionData(device, Config.App.BuildVersion, null);
                    sessionData.AddFrame(newCal);
                    sessionData.Name = Lang.zh_Hans_CN.LangForm.Calibration_SavePairss_5;
                    
                    var sessionFile = new SessionFile();
                    
                    sessionFile.Save(sfd.FileName, new Session(sessionData));
                }
            }

            SortPairs(pairs);
        }

        private void SortPairs(ObservableCollection<CalibrationPair> pairs)
        {
            List<CalibrationPair> l = pairs.ToList();
            
            pairs.Clear();
            
            foreach (var pair in l.OrderByDescending(p => p.Type).ThenBy(p => p.Psi))
            {
                pairs.Add(pair);
            }
        }

        private bool AdjustCreepFrame(ObservableCollection<CalibrationPair> pairs)
        {
            // If any frame other than a port frame already sits at zero pressure, the shortcut is
            // refused and the full analysis runs.
            if (pairs.Select(p => p.Frame).Any(f => f.Psi == 0 && f.Type != CalibrationFrameType.PORT))
            {
                return false;
            }
            
            var firstCreepFrame = pairs.FirstOrDefault(p => p.Type == CalibrationFrameType.CREEP);

            if (firstCreepFrame == null)
            {
                return false;
            }

            firstCreepFrame.Type = CalibrationFrameType.PORT;
            
            // The pair just converted is a candidate too, so whichever port pair has the lowest
            // Psi is removed; First cannot fail because at least one port pair now exists.
            var adjusterFrame = pairs.Where(p => p.Type == CalibrationFrameType.PORT).OrderBy(p => p.Psi).First();
            
            pairs.Remove(adjusterFrame);
            
            SortPairs(pairs);

            return true;
        }

        private FrameMask GetZeroFrame(IEnumerable<CalibrationPair> pairs)
        {
            var firstWithMask = pairs.FirstOrDefault(p => p.Frame.Type == CalibrationFrameType.Mask);
            
            return firstWithMask == null ? null : new FrameMask(firstWithMask.Frame);
        }
    }
}
