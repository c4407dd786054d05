/*
 * Holds one box calibration and applies it to data frames in two steps: raw readings are converted
 * to microsiemens with the stored raw-to-us measure, then lines are adjusted from a measure set
 * keyed by gain/delay. The line set is kept in ohms for serialization and CSV export. It is
 * converted to microsiemens through the loaded raw-to-us converter when the line adjuster is
 * built, and again each time debug info is requested. Both constructors chain to the private one,
 * which creates the helper objects, then load the converter before converting the lines. The
 * binary path reads and writes the raw-to-us block before the line block.
 */
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Calibration.LineAdjustments;
using BrisaVo.SDK.Calibration.RawToUsConverters;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using System;
using System.IO;
using BrisaVo.SDK.Calibration.DebugInfoProviders;
using BrisaVo.SDK.Calibration.Serializers;

namespace BrisaVo.SDK.Calibration.Box
{
    [SerializationGuid("68502C83-7AB3-491d-986A-D426EA70CB2F")]
    [SerializationVersion(1)]
    public class BoxCalibration : IMxSerializable, IBoxCalibration, IRawToUsConverter, ILineAdjuster, ILineAdjustmentDebugInfoProvider
    {
        #region Constants

        public const double OHM_MULT = 100;
        public const double US_SCALE = 1000000;

        #endregion Constants

        #region Members
        private readonly RawToUsSerializer _rawToUsConverterProvider;
        private readonly LineAdjustmentSerializer _lineAdjustmentGainDelayEntityProvider;

        private readonly LineAdjustmentMeasureConverter _lineAdjustmentMeasureSetProvider;
        private readonly LineAdjustmentMeasureSetInOhm _versionOneLineData;

        public const int LINE_POSITION_SHIFT = 100;

        private readonly RawToUsConverter _rawToUsConverter;
        private readonly LineAdjuster _lineAdjuster;
        #endregion Members

        /// <summary>
        /// Creates the serializers, converter, adjuster and ohm-to-us helper. Every other
        /// constructor chains here first, so these fields are set before they are used.
        /// </summary>
        private BoxCalibration()
        {
            _rawToUsConverterProvider = new RawToUsSerializer();
            _lineAdjustmentGainDelayEntityProvider = new LineAdjustmentSerializer();
            _rawToUsConverter = new RawToUsConverter();
            _lineAdjuster = new LineAdjuster();
            _lineAdjustmentMeasureSetProvider = new LineAdjustmentMeasureConverter();
        }

        public BoxCalibration(RawToUsMeasure rawToUsMeasure, LineAdjustmentMeasureSetInOhm lineData) : this()
        {
            _rawToUsConverter.SetData(rawToUsMeasure);
            // The ohm values are kept unchanged, so GetObjectData and SaveToCsv write the set as
            // it was given, not the converted line.
            _versionOneLineData = lineData;

            // Converts the ohm values into us
            var calibrationLine = _lineAdjustmentMeasureSetProvider.ConvertToUs(lineData, _rawToUsConverter);
            // Must follow SetData, since the ohm to microsiemens conversion uses the loaded
            // measure.
            _lineAdjuster.UpdateMeasures(calibrationLine);
        }

        protected BoxCalibration(MxSerializationInfo info) : this()
        {
            // Reads in the same order GetObjectData writes: raw-to-us data first, then the line
            // set. Swapping either side misreads the stream.
            _rawToUsConverter.SetData(_rawToUsConverterProvider.DeserializeFromBinary(info));
            _versionOneLineData = _lineAdjustmentGainDelayEntityProvider.DeserializeFromBinary(info);

            // Converts the ohm values into us
            var calibrationLine = _lineAdjustmentMeasureSetProvider.ConvertToUs(_versionOneLineData, _rawToUsConverter);
            _lineAdjuster.UpdateMeasures(calibrationLine);
        }

        public string Name { get => _rawToUsConverter.Name; }


        public void Calibrate(IDataFrame frame, TransformationMask mask, Mmode mode)
        {
            // Raw values are converted first, so the line adjuster, whose measures are in
            // microsiemens, works on converted frame data.
            ConvertRawToUs(frame);
            AdjustLine(frame, mask, mode);
        }

        public void GetObjectData(MxSerializationInfo info)
        { 
            RawToUsMeasure rawToUsMeasure = _rawToUsConverter.GetData(); 
            _rawToUsConverterProvider.SerializeToBinary(info, rawToUsMeasure); 
            _lineAdjustmentGainDelayEntityProvider.SerializeToBinary(info, _versionOneLineData);
        }
        
        
        public void SaveToCsv(string filename)
        {
            RawToUsMeasure rawToUsMeasure = _rawToUsConverter.GetData();
            string metaRows = _rawToUsConverterProvider.SerializeToCsv(rawToUsMeasure);
            string body = _lineAdjustmentGainDelayEntityProvider.SerializeToCsv(_versionOneLineData, false);
            // The file holds the raw-to-us meta rows, a line break, then the ohm line set body.
            // File.WriteAllText replaces any existing file of that name.
            File.WriteAllText(filename, metaRows + Environment.NewLine + body);
        }

        #region Debug

        public LineAdjustmentDebugInfo Get(IDevice device)
        {
            // Rebuilds the microsiemens line from the stored ohm set on every call instead of
            // reading the adjuster's copy.
            var line = _lineAdjustmentMeasureSetProvider.ConvertToUs(_versionOneLineData, _rawToUsConverter);
            var provider = new BrisaVo.SDK.DebugInfoProviders.LineAdjustmentDebugInfoProvider(line);
            LineAdjustmentDebugInfo info = provider.Get(device);
            return info;
        }

        #endregion

        #region Process
        public void ConvertRawToUs(IDataFrame frame)
        {
            _rawToUsConverter.ConvertRawToUs(frame);
        }

        public double ConvertRawToUs(ushort raw, GainDelay gainDelay, bool scaleIsOne)
        {
            double us = _rawToUsConverter.ConvertRawToUs(raw, gainDelay, scaleIsOne);
            return us;
        }
        #endregion

        #region LineAdjust
        public void AdjustLine(IDataFrame frame, TransformationMask mask, Mmode mode)
        {
            _lineAdjuster.AdjustLine(frame, mask, mode);
        }
        #endregion
    }
}
