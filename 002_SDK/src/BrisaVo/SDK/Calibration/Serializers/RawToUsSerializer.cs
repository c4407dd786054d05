/*
 * Gives one entry point for saving and loading raw-to-us measures. Each call is passed either to a
 * binary serializer working on MxSerializationInfo or to the CSV serializer working on text.
 */
using System.Xml.Serialization;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Calibration.RawToUsConverters;
using BrisaVo.SDK.Tools;

namespace BrisaVo.SDK.Calibration.Serializers
{
    /// <summary>
    /// Serialize raw to us measure
    /// </summary>
    class RawToUsSerializer
    {
        readonly RawToUsBinarySerializer binSerializer;
        readonly RawToUsCsvSerializer    csvSerializer;

        public RawToUsSerializer()
        {
            // Both serializers are created once and reused for every call.
            this.binSerializer = new RawToUsBinarySerializer();
            this.csvSerializer = new RawToUsCsvSerializer();
        }

        public RawToUsMeasure DeserializeFromBinary(MxSerializationInfo info)
        {
            var measure = this.binSerializer.Deserialize(info);
            return measure;
        }

        public void SerializeToBinary(MxSerializationInfo info, RawToUsMeasure measure)
        {
            this.binSerializer.Serialize(info, measure);
        }

        public string SerializeToCsv(RawToUsMeasure measure)
        {
            // The whole CSV text is returned as one string.
            var result = this.csvSerializer.Serialize(measure);
            return result;
        }

        public RawToUsMeasure DeserializeFromCsv(ITextFile source)
        {
            var result = this.csvSerializer.Deserialize(source);
            return result;
        }
    }
}
