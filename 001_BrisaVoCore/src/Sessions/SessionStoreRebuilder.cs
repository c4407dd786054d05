/*
 * Rebuilds an existing session store so its layout matches the device's current calibration
 * settings, then makes the existing store take over the result through AcceptStore. Stores whose
 * raw data is CalibrationSessionData are kept as they are. Otherwise the raw frames are copied
 * into new data. Where calibration is on, each frame is also cloned and processed to produce the
 * calibrated data, leaving the raw frames unchanged. Selections are passed into the rebuilt data.
 */
using BrisaVo.Core.Devices;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Models;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Devices;

namespace BrisaVo.Core.Sessions
{
    internal class SessionStoreRebuilder
    {
        private readonly FrameProcessorFactory _frameProcessorFactory;

        public SessionStoreRebuilder(FrameProcessorFactory frameProcessorFactory)
        {
            _frameProcessorFactory = frameProcessorFactory;
        }

        public void Rebuild(IEldedexDevice device, ISessionStore store)
        {
            // Selections come from the calibrated data, and from the raw data only when Data or
            // its Selections is null; if both are missing, the result is null.
            var selections = store.Data?.Selections ?? store.DataRaw?.Selections;
            var newStore = Rebuild(device, store, selections);
            store.AcceptStore(newStore);
        }

        private ISessionStore Rebuild(IEldedexDevice device, ISessionStore store, DrawnMaskCollection selections)
        {
            ISessionStore res;
            // For calibration sessions the store itself is returned, so Rebuild passes it to its
            // own AcceptStore.
            bool isCalibrationData = store.DataRaw is CalibrationSessionData;
            if (isCalibrationData)
            {
                res = store;
            } else
            {
                var settings = device.Settings;
                if (settings.UseBoxCalibration)
                {
                    if (settings.RecordRaw)
                    {
                        res = Rebuild1To2(device, store, selections);
                    } else
                    {
                        res = new2To1(device, store, selections);
                    }
                } else
                {
                    res = Rebuild1Uncalibrated(device, store);
                }
            }
            return res;
        }

        #region Rebuilds between different types, used for resaving

        /// <summary>
        /// Keeps both streams: the raw data is copied first, then the processed data is built from
        /// that copy.
        /// </summary>
        private ISessionStore Rebuild1To2(IEldedexDevice device,
                                          ISessionStore store, DrawnMaskCollection selections)
        {
            ISessionStore res;
            // With no raw frames to process, the existing calibrated data is reused and the result
            // has no raw data.
            bool dataRawNull = store.DataRaw == null;
            if (dataRawNull)
            {
                res = new UniversalSessionStore(null, store.Data, null);
            } else
            {
                var raw = RebuildDataTo(device, store.DataRaw);
                var data = Rebuild2To1(device, raw, selections);
                res = new UniversalSessionStore(null, data, raw);
            }
            return res;
        }

        /// <summary>
        /// Rebuilds without uncalibrating.
        /// </summary>
        private ISessionData RebuildDataTo(IEldedexDevice device,
                                           ISessionData source)
        {
            // Always builds an uncompressed SessionData with the source's SDK version and
            // selections; frames are added in index order with no Clone and no processing.
            var res = new SessionData(device, source.SdkVersion, source.Selections);
            for (var i = 0; i < source.FramesCount; i++)
                res.AddFrame(source.GetFrame(i));
            return res;
        }

        /// <summary>
        /// Converts to a calibrated-only store: the raw frames are processed into new data and the
        /// raw stream is dropped.
        /// </summary>
        private ISessionStore new2To1(IEldedexDevice device,
                                      ISessionStore store, DrawnMaskCollection selections)
        {
            ISessionStore res;
            bool dataRawNull = store.DataRaw == null;
            if (dataRawNull)
            {
                res = new UniversalSessionStore(null, store.Data, null);
            } else
            {
                var raw = Rebuild2To1(device, store.DataRaw, selections);
                res = new UniversalSessionStore(null, raw, null);
            }
            return res;
        }

        private ISessionData Rebuild2To1(IEldedexDevice device,
                                         ISessionData source,
                                         DrawnMaskCollection selections)
        {
            // The target follows the current compression setting, and a fresh processor uses the
            // device's present settings, range and units.
            var raw = Recreate(device, source.SdkVersion, selections);
            var processor = _frameProcessorFactory.Create(device);
            for (var i = 0; i < source.FramesCount; i++)
            {
                // Cloning before Process leaves the source frames unmodified, which matters
                // because in Rebuild1To2 the source is the raw data that is kept.
                var frame = source.GetFrame(i).Clone();
                processor.Process(frame);
                raw.AddFrame(frame);
            }
            return raw;
        }

        /// <summary>
        /// Makes the same compression choice as the factory's CreateData, but the SDK version and
        /// selections come from the caller instead of the build version.
        /// </summary>
        private ISessionData Recreate(IEldedexDevice device,
                                      string sdkVersionAtRecording = null,
                                      DrawnMaskCollection selections = null)
        {
            bool compressionMode = device.Settings.UseCompression;
            ISessionData res;
            if (compressionMode)
            {
                res = new ZippedSessionData(device, sdkVersionAtRecording, selections);
            } else
            {
                res = new SessionData(device, sdkVersionAtRecording, selections);
            }
            return res;
        }

        private ISessionStore Rebuild1Uncalibrated(IEldedexDevice device, ISessionStore store)
        {
            // With no raw stream the existing calibrated data is reused as is; otherwise the same
            // rebuilt data serves as both calibrated and raw.
            if (store.DataRaw == null)
                return new UniversalSessionStore(null, store.Data, null);
            // As in the factory's uncalibrated layout, one object fills both slots.
            var data = RebuildDataTo(device, store.DataRaw);
            ISessionStore res = new UniversalSessionStore(null, data, data);
            return res;
        }

        #endregion
    }
}
