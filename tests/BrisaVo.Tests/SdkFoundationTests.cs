/*
 * Checks the SDK's lower layers: the binary serializer on frames and masks, its rejection of a
 * stream without its header, CSV reading through the parser with header and field lookup, and the
 * frame zipper. RoundTrip serves both the serializer and the zipper tests, so zipped frames also
 * pass through the serializer.
 */
using System;
using System.Drawing;
using System.IO;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Tools;
using BrisaVo.SDK.Zips;
using Xunit;

namespace BrisaVo.Tests
{
    public class SdkFoundationTests
    {
        private static T RoundTrip<T>(object value)
        {
            var stream = new MemoryStream();
            new BinarySerializer().Serialize(stream, value);
            // Rewinding makes deserialization start at the first written byte; a separate
            // serializer instance reads the stream back.
            stream.Position = 0;
            return (T)new BinarySerializer().Deserialize(stream);
        }

        [Fact]
        public void FrameAndMaskReadBackEqualThroughBinarySerializer()
        {
            var frame = new Frame(new Size(3, 2), new ushort[] { 1, 2, 3, 4, 5, 6 }, new DateTime(2020, 1, 2), new GainDelay { Gain = 4, Delay = 7 }) { Scale = 2.5, Units = BrisaVoDataUnits.PSI };
            var mask = new FrameMask(new Size(3, 2), new Rectangle(1, 0, 2, 1));

            var frameBack = RoundTrip<Frame>(frame);
            var maskBack = RoundTrip<FrameMask>(mask);

            Assert.Equal(frame.GetArray(), frameBack.GetArray());
            Assert.Equal(frame.GainDelay, frameBack.GainDelay);
            Assert.Equal(frame.TimeStamp, frameBack.TimeStamp);
            Assert.Equal(2.5, frameBack.Scale);
            Assert.Equal(BrisaVoDataUnits.PSI, frameBack.Units);
            Assert.Equal(mask.GetArray(), maskBack.GetArray());
        }

        [Fact]
        public void DeserializeRejectsStreamWithoutMagicNumber()
        {
            // A one-byte stream is too short to hold the magic number, so any exception counts as
            // a pass.
            Assert.ThrowsAny<Exception>(() => new BinarySerializer().Deserialize(new MemoryStream(new byte[] { 1 })));
        }

        [Fact]
        public void CsvFileReadsThroughParserByHeaderName()
        {
            string path = Path.GetTempFileName();
            // The header says Gain and Psi, but the lookups below use gain, PSI and Psi, so names
            // match without regard to case. In the second row Psi is x, and GetNullableDouble
            // gives null for it, as it does for a column the header lacks.
            File.WriteAllLines(path, new[] { "Name,Gain,Psi", "\"plate, left\",12,3.5", "right,,x" });
            var lines = new TextFile(path).ReadAllLines();

            var header = CsvHeader.Parse(lines[0]);
            var first = CsvFieldParser.Parse(header, lines[1]);
            var second = CsvFieldParser.Parse(header, lines[2]);

            Assert.Equal(new[] { "plate, left", "12", "3.5" }, new CsvParser().Parse(lines[1]));
            // A doubled quote inside quotes stands for one quote.
            Assert.Equal(new[] { "say \"hi\"", "2" }, new CsvParser().Parse("\"say \"\"hi\"\"\",2"));
            Assert.Equal(12, first.GetInt("gain"));
            Assert.Equal(3.5, first.GetNullableDouble("PSI"));
            Assert.Null(second.GetNullableDouble("Psi"));
            Assert.Null(first.GetNullableDouble("Missing"));
        }

        [Fact]
        public void ZippedFrameUnzipsToSameValues()
        {
            // Mostly zeros, so the zipped data must be shorter than the ten values; the zipped
            // frame also goes through RoundTrip before unzipping.
            var values = new ushort[] { 0, 0, 5, 0, 0, 0, 7, 9, 0, 0 };
            var frame = new Frame(new Size(5, 2), values, new DateTime(2021, 5, 6), new GainDelay { Gain = 2, Delay = 3 }) { Scale = 10, Units = BrisaVoDataUnits.uS };
            var zipper = new FrameZipper();

            var zipped = zipper.Zip(frame);
            var back = zipper.UnZip(RoundTrip<ZippedFrame>(zipped));

            Assert.True(zipped.Data.Count < values.Length);
            Assert.Equal(values, back.GetArray());
            Assert.Equal(frame.GainDelay, back.GainDelay);
            Assert.Equal(frame.TimeStamp, back.TimeStamp);
            Assert.Equal(BrisaVoDataUnits.uS, back.Units);
        }
    }
}
