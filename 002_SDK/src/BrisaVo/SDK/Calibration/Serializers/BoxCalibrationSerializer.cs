/*
 * Loads a box calibration from a file. CSV files go through the two CSV readers, which share one
 * TextFile and build a BoxCalibration from the raw-to-us data and the line adjustment. Any other
 * file is read with BinarySerializer and must hold a BoxCalibration.
 */
using System;
using System.IO;
using BrisaVo.SDK.Calibration.Box;
using BrisaVo.SDK.Calibration.RawToUsConverters;
using BrisaVo.SDK.Tools;
using BrisaVo.SDK.Serialization;
using Newtonsoft.Json;

namespace BrisaVo.SDK.Calibration.Serializers {
    public class BoxCalibrationSerializer {
        readonly LineAdjustmentSerializer measureConverter;
        readonly RawToUsSerializer reportBuilder;

        public BoxCalibrationSerializer() {
            measureConverter = new LineAdjustmentSerializer();
            reportBuilder = new RawToUsSerializer();
        }

        public IBoxCalibration DeserializeFromFile(string path) {
            if (FileFormat.IsCsv(path)) {
                return DeserializeOld(path);
            }
            return DeserializeXml(path);
        }

        /// <summary>
        /// Reads the whole stream with BinarySerializer; if the stored object is not a
        /// BoxCalibration, the cast throws.
        /// </summary>
        IBoxCalibration DeserializeXml(String path) {
            using(Stream s = File.OpenRead(path)) {
                return (BoxCalibration)new BinarySerializer().Deserialize(s);
            }
        }

        /// <summary>
        /// Deserialize only da data, eq and meas.
        /// </summary>
        IBoxCalibration DeserializeOld(string path) {
            // The same source is passed to both readers, first the raw-to-us reader and then the
            // line adjustment reader.
            var source = new TextFile(path);
            var xf = reportBuilder.DeserializeFromCsv(source);
            var eq = measureConverter.DeserializeFromCsv(source);
            IBoxCalibration result = new BoxCalibration(xf, eq);
            return result;
        }
    }
}
