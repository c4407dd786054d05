/*
 * Tests of the Eldedex plate device. A device written with BinarySerializer and read back through
 * MxdFileLoader must keep every setting and take its file name from the path. The device info
 * factory must read the firmware version from a reply and refuse the same reply when another
 * header line comes before it. A device connected to StandInPlate must read the sent values in
 * single-frame and batch modes. Each test builds its own settings and device, so the tests share
 * no state.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Serialization;
using Xunit;

namespace BrisaVo.Tests
{
    public class DeviceTests
    {
        [Fact]
        public void DeviceSavedToMxdLoadsBackWithSettingsAndName()
        {
            // Each numeric setting gets a different value, so a swapped field on load would fail
            // one of the assertions below.
            var settings = new EldedexSettings { Port = "udp://127.0.0.1", DeviceSize = new Size(8, 4), Gain = 3, Delay = 5, Mmode = Mmode.M2, BatchModeFps = 25, ReadingMode = EldedexReadingMode.SingleFrame, Latency = 7 };
            var device = new EldedexDevice(settings);
            // The loader must report this file name without its .mxd extension, as the first
            // assertion checks.
            string path = Path.Combine(Path.GetTempPath(), "plate_MX1234.mxd");
            using (var file = File.Create(path))
                new BinarySerializer().Serialize(file, device);

            // The device is loaded through the interface, so Settings has to be cast back to the
            // concrete settings type.
            var loaded = new MxdFileLoader().Load<IEldedexDevice>(path);

            var back = (EldedexSettings)loaded.Settings;
            Assert.Equal("plate_MX1234", loaded.FileName);
            Assert.Equal("udp://127.0.0.1", back.Port);
            Assert.Equal(new Size(8, 4), back.DeviceSize);
            // FrameSize is never set here. The assertion shows that after loading it equals
            // DeviceSize.
            Assert.Equal(new Size(8, 4), back.FrameSize);
            Assert.Equal(3, back.Gain);
            Assert.Equal(5, back.Delay);
            Assert.Equal(Mmode.M2, back.Mmode);
            Assert.Equal(25, back.BatchModeFps);
            Assert.Equal(EldedexReadingMode.SingleFrame, back.ReadingMode);
            Assert.Equal(7, back.Latency);
            // A new plate's read buffer holds four frames of its 32x32 matrix.
            Assert.Equal(4 * 32 * 32 * 2, new EldedexSettings().ReadBufferSize);
        }

        [Fact]
        public void VersionReplyOfAPlateIsReadAndOneWithTheLoggersHeaderRefused()
        {
            var factory = new DeviceInfoFactory();

            // The version is taken from the V_USB field of the reply. The same reply placed after
            // another header line is refused with EldedexException.
            Assert.Equal("1.2.3", factory.CreateDeviceInfo("V_USB: 1.2.3 SPI1: 1").FirmwareVersion);
            Assert.Throws<EldedexException>(() => factory.CreateDeviceInfo("????-??-?? ??:?? ? - <" + System.Environment.NewLine + "V_USB: 1.2.3 SPI1: 1"));
        }
    

        [Fact]
        public void NetworkPlateReadsFramesFromStandIn()
        {
            // There are twelve values, 10, 20, … 120, one for each sensel of the 4x3 plate, so a
            // misplaced sensel changes the array.
            var values = Enumerable.Range(1, 12).Select(v => (ushort)(v * 10)).ToArray();
            // StandInPlate picks the port and returns it through out. Its 2 and 3 match the Gain
            // and Delay given to the settings below.
            using (var plate = StandInPlate.Start(new Size(4, 3), 2, 3, values, out string port))
            {
                var settings = new EldedexSettings { Port = port, DeviceSize = new Size(4, 3), Gain = 2, Delay = 3, ReadingMode = EldedexReadingMode.SingleFrame };
                var device = new EldedexDevice(settings);

                // In single-frame mode the device connects, reads one frame with ReadOne and
                // disconnects. LastError stays null when the exchange succeeds.
                device.Connect();
                var one = device.ReadOne();
                device.Disconnect();

                Assert.Null(device.LastError);
                Assert.Equal(values, one.GetArray());

                // The receivers of the closed stream end first: they share the channels' state.
                Thread.Sleep(200);
                // The mode is changed on the same settings object the device holds, and only then
                // is the device reconnected.
                settings.ReadingMode = EldedexReadingMode.Batch;
                device.Connect();
                // Here start returns 0. The sleeps let batch frames arrive before getLast and
                // getAll are called.
                Assert.Equal(0, device.start());
                Thread.Sleep(300);
                var last = device.getLast();
                Thread.Sleep(300);
                var all = device.getAll();
                device.Stop();
                device.Disconnect();

                Assert.Equal(new Size(4, 3), last.Size);
                Assert.Equal(values, last.GetArray());
                Assert.NotEmpty(all);
                // The first batch frame is skipped. Only the later frames must equal the sent
                // values.
                Assert.All(all.Skip(1), frame => Assert.Equal(values, frame.GetArray()));
            }
        }
    }
}
