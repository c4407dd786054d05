/*
 * Checks the SDK's calibration path on small 2×1 frames. It covers turning raw readings into kPa
 * through box and sensor calibration, the CSV round trip of a sensor calibration, FixZero and
 * cloning, merging part calibrations into a set, and creep compensation. The shared Calibration
 * helper maps 400 µS-scale units to 10 psi on both cells, so each expected number can be traced by
 * hand.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Calibration.Box;
using BrisaVo.SDK.Calibration.Creep.Compensators;
using BrisaVo.SDK.Calibration.RawToUsConverters;
using BrisaVo.SDK.Calibration.Sensor;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using Xunit;

namespace BrisaVo.Tests
{
    public class CalibrationTests
    {
        private static readonly Size Size = new Size(2, 1);

        /// <summary>
        /// Builds a calibration frame of the shared 2×1 size with gain 1, delay 1 and units µS,
        /// taking one value per cell.
        /// </summary>
        private static CalibrationFrame Frame(CalibrationFrameType type, double psi, params ushort[] values)
        {
            return new CalibrationFrame(Size, values, 10, type, psi, new GainDelay { Gain = 1, Delay = 1 }) { Units = BrisaVoDataUnits.uS };
        }

        private static SensorCalibration Calibration()
        {
            // Three Up frames at 0, 10 and 20 psi, with both cells at 0, 400 and 800, form a
            // straight line of 40 units per psi; 200 falls halfway between the first two points,
            // at 5 psi.
            return new SensorCalibration(new[] { Frame(CalibrationFrameType.Up, 0, 0, 0), Frame(CalibrationFrameType.Up, 10, 400, 400), Frame(CalibrationFrameType.Up, 20, 800, 800) });
        }

        [Fact]
        public void FrameProcessorTurnsRawIntoPressureThroughBoxAndSensorCalibration()
        {
            // raw r reads 2r in the box's µS scale; 400 µS-scale is 10 psi.
            var measure = new RawToUsMeasure
            {
                GainInd = new SortedList<int, int> { { 1, 0 }, { 3, 1 } },
                DelayInd = new SortedList<int, int> { { 1, 0 } },
                CalPoints = new ushort[2, 1][,] { { new ushort[,] { { 0, 0 }, { 1000, 2000 } } }, { new ushort[,] { { 0, 0 }, { 1000, 2000 } } } },
                FrameScale = 10,
                Ohms = new List<int>()
            };
            // Creep compensation is off, so the result depends only on the box table and the
            // sensor calibration.
            var settings = new EldedexSettings { Port = "COM1", DeviceSize = Size, UseCreepCompensation = false, BoxCal = new BoxCalibration(measure, new LineAdjustmentMeasureSetInOhm()), Cal = Calibration() };

            // Gain 2 lies between the two calibrated gains, whose tables are equal.
            foreach (var gain in new[] { 1, 2 })
            {
                var frame = new Frame(Size, new ushort[] { 100, 300 }, DateTime.Now, new GainDelay { Gain = gain, Delay = 1 });

                new FrameProcessor(settings, new ThresholdRange(0, 1e6), BrisaVoPressureUnits.kPa).Process(frame);

                Assert.Equal(BrisaVoDataUnits.kPa, frame.Units);
                // Get returns the stored value, so it is divided by Scale before comparing. Raw
                // 100 becomes 200 µS-scale, which is 5 psi, and 5 × 6.8927 = 34.4635 kPa, checked
                // to three decimals.
                Assert.Equal(5 * 6.8927, frame.Get(0) / frame.Scale, 3);
                Assert.Equal(15 * 6.8927, frame.Get(1) / frame.Scale, 3);
            }
        }

        [Fact]
        public void SensorCalibrationReadsBackFromCsvWithSameFrames()
        {
            var calibration = Calibration();
            // The assertion on Name below expects "sensor", the file name without its extension.
            string path = Path.Combine(Path.GetTempPath(), "sensor.csv");
            var serializer = new SensorCalibrationCsvSerializer();

            serializer.SerializeAndSave(path, calibration);
            var back = serializer.OpenAndDeserialize(path);

            var frames = calibration.GetCalFrames();
            var read = back.GetCalFrames();
            Assert.Equal("sensor", back.Name);
            Assert.Equal(frames.Length, read.Length);
            for (int i = 0; i < frames.Length; i++)
            {
                Assert.Equal(frames[i].GetArray(), read[i].GetArray());
                Assert.Equal(frames[i].Psi, read[i].Psi);
                Assert.Equal(frames[i].Type, read[i].Type);
                Assert.Equal(frames[i].Scale, read[i].Scale);
                Assert.Equal(frames[i].TimeStamp, read[i].TimeStamp);
            }
        }

        [Fact]
        public void SensorCalibrationRebuildsAfterFixZeroAndKeepsItsHealMaskWhenCloned()
        {
            Func<IDataFrame> reading = () => Frame(CalibrationFrameType.Up, 0, 200, 200);
            var used = Calibration();
            var first = reading();
            // Only used calibrates a frame before FixZero, yet both must give the same result
            // afterwards, so nothing from the earlier calibrate may stay in force.
            used.calibrate(first);
            used.FixZero(Frame(CalibrationFrameType.Up, 0, 100, 100));
            var fresh = Calibration();
            fresh.FixZero(Frame(CalibrationFrameType.Up, 0, 100, 100));

            var afterFix = reading();
            used.calibrate(afterFix);
            var expected = reading();
            fresh.calibrate(expected);
            // FixZero with a 100 reading has to change the result for the same 200 reading.
            Assert.NotEqual(first.Get(0), expected.Get(0));
            Assert.Equal(expected.Get(0), afterFix.Get(0));

            var heal = new FrameMask(Size);
            heal.Set(0, 0, true);
            used.HealMask = heal;
            // Only cell (0, 0) is set in the heal mask, so the clone must report it set and cell
            // (1, 0) clear.
            var clone = used.CloneCalibration();
            Assert.True(clone.HealMask.Get(0, 0));
            Assert.False(clone.HealMask.Get(1, 0));
        }

        [Fact]
        public void SensorCalibrationSetHoldsTheAreaOfEachPart()
        {
            var part = new Size(1, 1);
            var gainDelay = new GainDelay { Gain = 1, Delay = 1 };
            // Each part is a 1×1 calibration from 0 to 400 over 0 to 10 psi, with an area frame
            // holding the given value.
            Func<ushort, SensorCalibration> Part = area => new SensorCalibration(new[]
            {
                new CalibrationFrame(part, new ushort[] { 0 }, 10, CalibrationFrameType.Up, 0, gainDelay) { Units = BrisaVoDataUnits.uS },
                new CalibrationFrame(part, new ushort[] { 400 }, 10, CalibrationFrameType.Up, 10, gainDelay) { Units = BrisaVoDataUnits.uS }
            }) { AreaFrame = new CalibrationFrame(part, new[] { area }, 1, CalibrationFrameType.Area, 0, gainDelay) };
            var set = new SensorCalibrationSet(Size);

            // The parts sit at x 0 and x 1 of the 2×1 set, so the set's area frame must read 50,
            // then 250.
            set.AddCalibration(Part(50), new Point(0, 0));
            set.AddCalibration(Part(250), new Point(1, 0));

            Assert.Equal(new ushort[] { 50, 250 }, set.AreaFrame.GetArray());
        }

        [Fact]
        public void CreepCompensatorFollowsTheCurveOfItsCalibrationFrames()
        {
            // Creep frames at 0, 60, 180 and 300 s; the one at 180 s is the ideal one, so the curve
            // is value / 200: 1.5 at 0 s and 2 at 60 s.
            var start = new DateTime(2024, 1, 1);
            // Each creep frame is an Up frame at 10 psi with CreepTargetPsi 10 and Scale 0.01;
            // values and times are paired by index.
            var creep = new[] { 300, 400, 200, 200 }.Select((v, i) =>
            {
                var frame = Frame(CalibrationFrameType.Up, 10, (ushort)v, (ushort)v);
                frame.Scale = 0.01;
                frame.CreepTargetPsi = 10;
                frame.TimeStamp = start.AddSeconds(new[] { 0, 60, 180, 300 }[i]);
                return frame;
            });
            var calibration = new SensorCalibration(new[] { Frame(CalibrationFrameType.Up, 0, 0, 0) }.Concat(creep));
            // The calibration holds a 0 psi frame plus the creep frames, and the factory is
            // expected to return a FrameCreepCompensator.
            var compensator = new CreepCompensatorFactory().Create(calibration, new DummyDiagnosticRecorder());

            var loaded = new DateTime(2025, 1, 1);
            // The loaded frames come a year after the creep frames, yet the results follow the
            // curve from 0 s, so time counts from the first compensated frame. 1000 / 1.5 gives
            // 667, at 30 s the curve is 1.75 and 1000 / 1.75 gives 571, and at 60 s 1000 / 2 gives
            // 500.
            var values = new[] { 0, 30, 60 }.Select(seconds =>
            {
                var frame = new Frame(Size, new ushort[] { 1000, 1000 }, loaded.AddSeconds(seconds), GainDelay.Empty);
                compensator.Compensate(frame);
                return frame.Get(0);
            }).ToArray();

            Assert.IsType<FrameCreepCompensator>(compensator);
            Assert.Equal(new ushort[] { 667, 571, 500 }, values);
        }
    }
}
