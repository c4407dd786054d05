/*
 * Picks the session store layout for a new recording from the device settings. With box
 * calibration and raw recording, the store keeps the raw frames and a processed copy. With box
 * calibration alone, it keeps only processed frames. Without box calibration, a single
 * uncompressed SessionData serves as both data and raw. Each layout is expressed as the appender
 * delegate handed to UniversalSessionStore, which decides what happens to every incoming frame.
 */
using BrisaVo.Core.Devices;
using BrisaVo.Core.Models;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Devices;

namespace BrisaVo.Core.Sessions
{
    public class SessionStoreFactory
    {
        private readonly FrameProcessorFactory _factory;

        public SessionStoreFactory(FrameProcessorFactory factory)
        {
            _factory = factory;
        }

        public ISessionStore Create(IEldedexDevice device)
        {
            ISessionStore res;
            var settings = device.Settings;
            // The build version of the running application is passed into every data object
            // created below.
            var bv = Config.App.BuildVersion;
            if (settings.UseBoxCalibration)
            {
                if (settings.RecordRaw)
                {
                    res = CreateWithRaw(device, bv);
                } else
                {
                    res = CreateCalibrated(device, bv);
                }
            } else
            {
                res = CreateUncalibrated(device, bv);
            }
            return res;
        }

        /// <summary>
        /// Raw frames are always kept in an uncompressed SessionData, while the processed data
        /// follows the device's compression setting.
        /// </summary>
        private ISessionStore CreateWithRaw(IEldedexDevice device, string bv)
        {
            var data = CreateData(device, bv);
            var raw = new SessionData(device, bv, null);
            // One processor is created per store, built from the device's settings, active range
            // and units at this moment.
            var processor = _factory.Create(device);
            // Order matters: a clone of the frame goes to the raw data before the frame is
            // processed in place for the calibrated data, so the two never share a frame object.
            ISessionStore res = new UniversalSessionStore(delegate(IDataFrame frame)
                                                          {
                                                              raw.AddFrame(frame.Clone());
                                                              processor.Process(frame);
                                                              data.AddFrame(frame);
                                                          }, data, raw);
            return res;
        }

        private ISessionStore CreateCalibrated(IEldedexDevice device, string bv)
        {
            var data = CreateData(device, bv);
            var processor = _factory.Create(device);
            // Frames are processed in place before being added, and the store gets no raw data.
            ISessionStore res = new UniversalSessionStore(delegate(IDataFrame frame)
                                                          {
                                                              processor.Process(frame);
                                                              data.AddFrame(frame);
                                                          }, data, null);
            return res;
        }

        private ISessionData CreateData(IEldedexDevice device, string bv)
        {
            bool compressionMode = device.Settings.UseCompression;
            ISessionData res;
            if (compressionMode)
            {
                res = new ZippedSessionData(device, bv, null);
            } else
            {
                res = new SessionData(device, bv, null);
            }
            return res;
        }

        private ISessionStore CreateUncalibrated(IEldedexDevice device, string bv)
        {
            var sd = new SessionData(device, bv, null);
            // The same object fills both slots, and frames are added unprocessed.
            ISessionStore res = new UniversalSessionStore(sd.AddFrame, sd, sd);
            return res;
        }
    }
}
