/*
 * Loads a sensor calibration set from a CSV or Mxc file, choosing the reader by extension. CSV
 * files are split by their first line into two kinds. One kind is read with
 * SensorCalibrationCsvSerializer and then wrapped in a set; the other is read directly as a set by
 * SensorCalibrationSetCsvSerializer. Load errors go to a callback, by default the error dialog,
 * and null is then returned.
 */
using System;
using System.ComponentModel;
using System.IO;
using BrisaVo.Core.Tools;
using BrisaVo.SDK;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Calibration.Sensor;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Tools;
using BrisaVo.SDK.Extensions;
using BrisaVo.Core.Localization;

namespace BrisaVo.Core.Files
{
    public class SensorCalibrationFileLoader
    {
        private readonly ISensorCalibrationSetFactory calibrationSetFactory;
        private readonly IErrorDialog errorDialog;
        private readonly IBinarySerializer serializer;

        public SensorCalibrationFileLoader(IErrorDialog errorDialog)
        {
            calibrationSetFactory = SdkServiceLocator.SensorCalibrationSetFactory();
            this.errorDialog = errorDialog;
            serializer = SdkServiceLocator.Serializer();
        }

        /// <summary>
        /// Shows errors in the error dialog and returns null on failure. A loaded set with an empty
        /// name is named after the file, so sensor.mxc gives sensor.
        /// </summary>
        public ISensorCalibrationSet Load(string filepath)
        {
            var calibration = Load(filepath, OnLoadError);

            if (calibration != null && calibration.Name.IsEmpty())
            {
                calibration.Name = Path.GetFileNameWithoutExtension(filepath);
            }

            return calibration;
        }

        /// <summary>
        /// Any exception, including the WarningException for an unsupported extension, is passed to
        /// onError instead of propagating, and null is returned.
        /// </summary>
        public ISensorCalibrationSet Load(string filepath, Action<Exception> onError)
        {
            try
            {
                if (FileFormat.IsCsv(filepath))
                {
                    return LoadFromCsv(filepath);
                }

                if (FileFormat.IsMxc(filepath))
                {
                    return LoadFromMxc(filepath);
                }

                throw new WarningException(Lang.Message.CalibrationFormatIsBroken);
            }
            catch (Exception e)
            {
                onError(e);
            }

            return null;
        }

        /// <summary>
        /// The deserialized object is cast to ISensorCalibration and wrapped in a set by the
        /// factory.
        /// </summary>
        private ISensorCalibrationSet LoadFromMxc(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                var cal = serializer.Deserialize(stream);
                return calibrationSetFactory.Create((ISensorCalibration)cal);
            }
        }

        private ISensorCalibrationSet LoadFromMxc(ISensorCalibration calibration)
        {
            var setCalib = calibrationSetFactory.Create(calibration);
            return setCalib;
        }

        private ISensorCalibrationSet LoadFromCsv(string filepath)
        {
            var isMx2 = IsFromMexdevice(filepath);
            if (isMx2)
            {
                var serializer = Di.Get<SensorCalibrationCsvSerializer>();

                var calibration = serializer.OpenAndDeserialize(filepath);
                ISensorCalibrationSet setCalibration = LoadFromMxc(calibration);

                return setCalibration;
            }
            else
            {
                var csvReader = Di.Get<SensorCalibrationSetCsvSerializer>();
                var set = csvReader.Deserialize(filepath);

                return set;
            }
        }

        /// <summary>
        /// Reads only the first line, and opens the file with FileShare.ReadWrite so a file still
        /// open for writing elsewhere can be inspected. The line counts as this format when it is
        /// empty, starts with '#', or does not start with '0'; for example, '# header' gives true
        /// and '0;1' gives false.
        /// </summary>
        private bool IsFromMexdevice(string filepath)
        {
            using (var stream = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (var reader = new StreamReader(stream))
                {
                    var line = reader.ReadLine();

                    //def from EldedexDevice
                    var isFromMx2 = line.IsEmpty() || line.StartsWith("#") || !line.StartsWith("0");
                    return isFromMx2;
                }
            }
        }

        private void OnLoadError(Exception e)
        {
            errorDialog.Error(e);
        }
    }
}
