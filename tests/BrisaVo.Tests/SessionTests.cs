/*
 * Tests for the session layer. They cover recording from a StandInPlate, stopping and failed
 * starts, replay timing, saving sessions to .mxs and masks to CSV, size checks on frames,
 * centre-of-gravity and pressure formulas, and folder comparison with sync. Most tests build a
 * SessionPlayer through Player with a RecordingPainter attached. Sessions that are not recorded
 * from a plate come from PrepareToRecord on a udp device and get their frames through
 * AcceptFrames. Device, Frame and the plate all use the shared Size, so every frame agrees with
 * the session's frame size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BrisaVo.Core.Configs;
using BrisaVo.Core.FileSyncs;
using BrisaVo.Core.Files;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Formula.Cog;
using BrisaVo.Core.FrameStats;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Painters;
using BrisaVo.Core.Serialization;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.State;
using BrisaVo.Core.Tools;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using Xunit;
using Di = BrisaVo.Core.Di;

namespace BrisaVo.Tests
{
    public class SessionTests
    {
        /// <summary>
        /// Four columns by three rows, so every frame here carries 12 values; 3 by 4 in the size
        /// test also has 12 values but is still a different size.
        /// </summary>
        private static readonly Size Size = new Size(4, 3);

        public SessionTests()
        {
            // xUnit makes a new instance of the class for each test, so registration runs before
            // every test; the Di.Get calls in the mask and sync tests depend on it.
            IocCoreModule.Register();
        }

        /// <summary>
        /// Records the frames it is shown; throws StopSessionException once it has drawn stopAfter.
        /// </summary>
        private class RecordingPainter : IPainter
        {
            /// <summary>
            /// Number of drawn frames at which Draw throws; the default of int.MaxValue means the
            /// painter never ends a session itself.
            /// </summary>
            private readonly int _stopAfter;
            /// <summary>
            /// Set only in Assign; Draw dereferences it, so Assign must have run before the first
            /// Draw.
            /// </summary>
            private ISessionPlayer _player;
            /// <summary>
            /// Public so tests can assert both how many frames were drawn and in what order.
            /// </summary>
            public readonly List<int> Drawn = new List<int>();

            public RecordingPainter(int stopAfter = int.MaxValue)
            {
                _stopAfter = stopAfter;
            }

            public string Name => "Recording";
            public bool IsActive => true;

            public void Assign(ISessionPlayer player, IFormulaArchivePack formulaArchive)
            {
                _player = player;
            }

            public void Draw(int frameNo)
            {
                // Checks that each frame number handed to Draw resolves to a frame in the player's
                // current session.
                Assert.NotNull(_player.GetSession().GetFrame(frameNo));
                Drawn.Add(frameNo);
                // The frame is recorded before the throw, so with stopAfter 5 the list holds
                // exactly five numbers when StopSessionException leaves Draw.
                if (Drawn.Count >= _stopAfter)
                {
                    throw new StopSessionException();
                }
            }

            public void Show() { }
            public void Hide() { }
            public void Disable() { }
            public void Enable() { }
            public void Dispose() { }
        }

        private static SessionPlayer Player(IPainter painter)
        {
            // The first argument runs each action it is given at once on the calling thread.
            var player = new SessionPlayer(action => action(), new DummyDispatcher());
            player.AddPainter(painter);
            return player;
        }

        private static EldedexDevice Device(string port)
        {
            // Gain 2 and Delay 3 match the Frame helper's GainDelay and the 2, 3 passed to
            // StandInPlate.Start; Batch is the reading mode the recording tests use.
            return new EldedexDevice(new EldedexSettings { Port = port, DeviceSize = Size, Gain = 2, Delay = 3, ReadingMode = EldedexReadingMode.Batch });
        }

        private static Frame Frame(params ushort[] values)
        {
            // The values must number 12 to fill Size; each frame is stamped with the current time.
            return new Frame(Size, values, DateTime.Now, new GainDelay { Gain = 2, Delay = 3 });
        }

        [Fact]
        public void RecordingFromStandInHoldsTheFramesItSentUntilPainterStops()
        {
            // Twelve values 7, 14, ... 84, one per sensel of Size, sent by the plate in every
            // frame.
            var values = Enumerable.Range(1, 12).Select(v => (ushort)(v * 7)).ToArray();
            using (var plate = StandInPlate.Start(Size, 2, 3, values, out string port))
            {
                // The fifth Draw throws, so the test expects recording to end and the player to be
                // Idle afterwards.
                var painter = new RecordingPainter(stopAfter: 5);
                var player = Player(painter);

                var starter = player.PrepareToRecord(Device(port), "Recorded");
                // Wait with a timeout returns false instead of hanging if the recording never
                // ends.
                Assert.True(starter.StartRecording().Wait(TimeSpan.FromSeconds(20)), "recording did not end");

                var session = starter.Session;
                Assert.Same(session, player.GetSession());
                Assert.Equal(PlayerStatus.Idle, player.Status);
                Assert.Equal(5, painter.Drawn.Count);
                // At least two frames are required, so the loop below compares at least one; the
                // upper bound is what the plate reports it sent.
                Assert.InRange(session.FramesCount, 2, plate.FramesSent);
                // The SDK's batch accumulator builds the first frame across the stream's start
                // (DeviceTests skips it too); every later frame is what the plate sent.
                for (int i = 1; i < session.FramesCount; i++)
                {
                    Assert.Equal(values, session.GetFrame(i).ToArray());
                }
            }
        }

        [Fact]
        public void StopEndsRecordingAndFailedStartFaultsIt()
        {
            string port;
            // port is declared outside the using block so the failed start below can reuse it
            // after the plate is disposed.
            using (StandInPlate.Start(Size, 2, 3, new ushort[] { 5 }, out port))
            {
                var painter = new RecordingPainter();
                var player = Player(painter);
                var starter = player.PrepareToRecord(Device(port), "Stopped");
                var recording = starter.StartRecording();
                // Status is already Record when StartRecording returns, before its task completes.
                Assert.Equal(PlayerStatus.Record, player.Status);
                var until = DateTime.Now.AddSeconds(20);
                // Polls for up to 20 s until a frame arrives, so Stop acts on a session that
                // already holds frames, as the later assert needs.
                while (starter.Session.FramesCount == 0 && DateTime.Now < until)
                {
                    System.Threading.Thread.Sleep(50);
                }
                player.Stop();
                Assert.True(recording.Wait(TimeSpan.FromSeconds(20)), "Stop did not end the recording");
                Assert.True(player.GetSession().FramesCount > 0);
            }

            // The plate is gone: the recording task faults, as the program expects, and the
            // player is idle again.
            var idle = Player(new RecordingPainter());
            // Wait wraps the task's fault in an AggregateException; with the plate gone the inner
            // exception is expected to be an EldedexException.
            var error = Assert.Throws<AggregateException>(() => idle.PrepareToRecord(Device(port), "Failed").StartRecording().Wait(TimeSpan.FromSeconds(30)));
            Assert.IsAssignableFrom<EldedexException>(error.InnerException);
            Assert.Equal(PlayerStatus.Idle, idle.Status);
        }

        [Fact]
        public void SessionSavedToMxsLoadsBackWithFramesMasksAndComments()
        {
            var player = Player(new RecordingPainter());
            // No recording is started; the session only lends its store, and frames go in through
            // AcceptFrames.
            var device = Device("udp://127.0.0.1");
            device.FileName = "plate";
            var recorded = player.PrepareToRecord(device, "Saved").Session;
            recorded.AcceptFrames(new[] { Frame(1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12), Frame(0, 0, 0, 0, 0, 9, 9, 0, 0, 0, 0, 0) });
            // The loaded Name asserted below is "session_test", taken from this file name and not
            // from the "Saved" label.
            string path = Path.Combine(Path.GetTempPath(), "session_test.mxs");

            // The raw data (a SessionData), as the program saves it, and the processed data (a
            // ZippedSessionData), as a session recorded without raw frames saves.
            foreach (var data in new[] { recorded.DataRaw, recorded.Data })
            {
                var heel = new DrawnMask(Size, Color.Green, "Heel") { Active = true, Shaded = false };
                heel.Set(1, 2, true);
                heel.Set(3, 2, true);
                data.Selections.Add(heel);
                data.Comments = "left foot first";

                // Both passes write to the same path, so the second save overwrites the first.
                new SessionFile().Save(path, new Session(data));
                var loaded = new SessionFile().Load(path);

                Assert.Equal("session_test", loaded.Name);
                Assert.Equal("left foot first", loaded.Data.Comments);
                Assert.Equal(Size, loaded.FrameSize);
                Assert.Equal(2, loaded.FramesCount);
                Assert.Equal("plate", loaded.Device.FileName);
                Assert.Equal(data.GetFrame(0).ToArray(), loaded.GetFrame(0).ToArray());
                Assert.Equal(data.GetFrame(1).ToArray(), loaded.GetFrame(1).ToArray());
                // The data held one selection before Heel was added; the loaded masks must be
                // exactly that one and Heel, in that order.
                Assert.Equal(new[] { data.Selections[0].Name, "Heel" }, loaded.Masks.Select(m => m.Name));
                Assert.Equal(data.Selections[0].GetArray(), loaded.Masks[0].GetArray());
                var back = loaded.Masks.GetByName("Heel");
                Assert.Equal(heel.GetArray(), back.GetArray());
                // ToArgb is compared because Color equality also compares the named-colour state,
                // so Color.Green would not equal an identical colour rebuilt from ARGB.
                Assert.Equal(Color.Green.ToArgb(), back.Color.ToArgb());
                Assert.True(back.Active);
                Assert.False(back.Shaded);
            }
        }

        [Fact]
        public void ReplayDrawsEveryFrameToThePainters()
        {
            var player = Player(new RecordingPainter());
            var session = player.PrepareToRecord(Device("udp://127.0.0.1"), "Replayed").Session;
            // Six frames, frame i filled with the value i, so the drawn order can be checked as 0
            // to 5.
            session.AcceptFrames(Enumerable.Range(0, 6).Select(i => Frame(Enumerable.Repeat((ushort)i, 12).ToArray())).ToList());
            var painter = new RecordingPainter();
            var replayer = Player(painter);

            Assert.True(replayer.Replay(session).Wait(TimeSpan.FromSeconds(20)));

            Assert.Equal(Enumerable.Range(0, 6), painter.Drawn);
            // After a full replay the position rests on the last index, 5 for six frames.
            Assert.Equal(5, replayer.CurrentPosition);
            Assert.Equal(PlayerStatus.Idle, replayer.Status);
        }

        [Fact]
        public void StopDuringTheWaitBetweenFramesDrawsNoMoreFrames()
        {
            var session = Player(new RecordingPainter()).PrepareToRecord(Device("udp://127.0.0.1"), "Stopped").Session;
            var start = DateTime.Now;
            // Frames are stamped one second apart, so Stop, issued just after frame 0 is drawn,
            // falls in the gap before frame 1 and Drawn must stay { 0 }.
            session.AcceptFrames(Enumerable.Range(0, 3).Select(i => (IDataFrame)new Frame(Size, new ushort[12], start.AddSeconds(i), new GainDelay { Gain = 2, Delay = 3 })).ToList());
            var painter = new RecordingPainter();
            var replayer = Player(painter);

            var replay = replayer.Replay(session);
            var until = DateTime.Now.AddSeconds(20);
            // Polls every 10 ms, far inside the one-second gap.
            while (painter.Drawn.Count == 0 && DateTime.Now < until)
            {
                System.Threading.Thread.Sleep(10);
            }
            replayer.Stop();

            Assert.True(replay.Wait(TimeSpan.FromSeconds(20)));
            Assert.Equal(new[] { 0 }, painter.Drawn);
        }

        [Fact]
        public void FrameOfAnotherSizeIsRejectedBySession()
        {
            var session = Player(new RecordingPainter()).PrepareToRecord(Device("udp://127.0.0.1"), "Sized").Session;

            // 3 by 4 has the same 12 values as 4 by 3, so the rejection is by size, not by value
            // count.
            Assert.Throws<EldedexException>(() => session.AcceptFrames(new[] { new Frame(new Size(3, 4), new ushort[12]) }));
            // A rejected batch leaves nothing behind in the session.
            Assert.Equal(0, session.FramesCount);
        }

        [Fact]
        public void StoreThatTookAnotherStoresDataKeepsTakingFrames()
        {
            var factory = new SessionStoreFactory(new BrisaVo.Core.Sessions.FrameProcessorFactory());
            var device = new EldedexDevice(new EldedexSettings { Port = "COM3", DeviceSize = Size, UseBoxCalibration = false });
            var store = (UniversalSessionStore)factory.Create(device);
            var other = factory.Create(device);

            // After this the store works on the other store's Data, and the frame accepted next
            // lands in that shared object.
            store.AcceptStore(other);
            store.AcceptFrame(Frame(new ushort[12]));

            Assert.Same(other.Data, store.Data);
            Assert.Equal(1, store.Data.FramesCount);
        }

        [Fact]
        public void FormulasGiveCentreOfGravityAndTotalPressureInsideTheMask()
        {
            // row 0: 0 2 0 / row 1: 4 0 6; the mask leaves out (0,1).
            var frame = new Frame(new Size(3, 2), new ushort[] { 0, 2, 0, 4, 0, 6 }) { Scale = 2 };
            var mask = new FrameMask(frame.Size, true);
            // Set takes x then y, so this clears the 4 at column 0, row 1.
            mask.Set(0, 1, false);

            var cog = new CogCalculator().Calc(frame, mask);
            var total = new FrameStatCalculator().GetTotalPressure(mask, frame);

            // Inside the mask: 2 at (1,0) and 6 at (2,1).
            Assert.Equal((2 * 1 + 6 * 2) / 8.0, cog.X, 9);
            Assert.Equal((2 * 0 + 6 * 1) / 8.0, cog.Y, 9);
            // (2 + 6) / 2 = 4; SenselCount is 2 although five sensels are inside the mask, so only
            // nonzero sensels are counted.
            Assert.Equal((2 + 6) / 2.0, total.Pressure, 9);
            Assert.Equal(2, total.SenselCount);
        }

        [Fact]
        public void MasksSavedToCsvLoadBack()
        {
            var toe = new DrawnMask(Size, Color.Blue, "Toe") { Active = true, Shaded = true };
            toe.Set(0, 0, true);
            toe.Set(3, 1, true);
            var heel = new DrawnMask(Size, Color.Orange, "Heel") { Active = false, Shaded = false };
            heel.Set(2, 2, true);
            string path = Path.Combine(Path.GetTempPath(), "masks_test.csv");
            // Resolved through Di, which needs the registration done in the constructor.
            var serializer = Di.Get<CustomMaskSerializer>();

            serializer.SerializeAndSave(new List<DrawnMask> { toe, heel }, path);
            var loaded = serializer.LoadAndDeserialize(path);

            Assert.Equal(2, loaded.Count);
            // Zip pairs by position, so the loop also checks that the load keeps the save order.
            foreach (var pair in new[] { toe, heel }.Zip(loaded, (a, b) => new { a, b }))
            {
                Assert.Equal(pair.a.Name, pair.b.Name);
                Assert.Equal(pair.a.Active, pair.b.Active);
                Assert.Equal(pair.a.Shaded, pair.b.Shaded);
                Assert.Equal(pair.a.Color.ToArgb(), pair.b.Color.ToArgb());
                Assert.Equal(pair.a.Size, pair.b.Size);
                Assert.Equal(pair.a.GetArray(), pair.b.GetArray());
            }
        }

        [Fact]
        public void FolderComparisonListsDifferencesAndSyncMakesFoldersEqual()
        {
            string root = Path.Combine(Path.GetTempPath(), "filesync_test");
            // Leftovers from an earlier run are deleted so they cannot change the comparison.
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
            string left = Directory.CreateDirectory(Path.Combine(root, "left")).FullName;
            string right = Directory.CreateDirectory(Path.Combine(root, "right")).FullName;
            // Content is folder plus name, so after the sync each copy shows which side it came
            // from; the time is set after writing, since writing would change it.
            Action<string, string, DateTime> write = (folder, name, time) =>
            {
                File.WriteAllText(Path.Combine(folder, name), folder + name);
                File.SetLastWriteTime(Path.Combine(folder, name), time);
            };
            var old = new DateTime(2020, 1, 1);
            write(left, "a.mxd", old);
            write(right, "b.mxd", old);
            // c.mxd is a day newer on the left; same.mxd matches in content length and time;
            // other.txt is excluded by the pattern.
            write(left, "c.mxd", old.AddDays(1));
            write(right, "c.mxd", old);
            write(left, "same.mxd", old);
            write(right, "same.mxd", old);
            write(left, "other.txt", old);

            var compared = new FileSyncComparer().Compare(left, right, "*.mxd");

            Assert.Equal(new[] { "a.mxd" }, compared.LeftOnly.Select(f => f.Name));
            Assert.Equal(new[] { "b.mxd" }, compared.RightOnly.Select(f => f.Name));
            Assert.Equal(new[] { "c.mxd" }, compared.Different.Select(f => f.Left.Name));

            // Left-only files are copied right, right-only files left, and differing files left to
            // right, the newer side here.
            var items = compared.LeftOnly.Select(f => new FileSyncReviewItemVm { Action = FileSyncAction.CopyLeftToRight, Left = f })
                .Concat(compared.RightOnly.Select(f => new FileSyncReviewItemVm { Action = FileSyncAction.CopyRightToLeft, Right = f }))
                .Concat(compared.Different.Select(f => new FileSyncReviewItemVm { Action = FileSyncAction.CopyLeftToRight, Left = f.Left, Right = f.Right }));
            var result = new FileSyncProcessor(Di.Get<IErrorDialog>()).Sync(items.ToList(), left, right);

            // Three copies: a, b and c; same.mxd is not in the list and stays untouched.
            Assert.Equal(3, result.CopiedCount);
            Assert.Equal(left + "c.mxd", File.ReadAllText(Path.Combine(right, "c.mxd")));
            Assert.Equal(left + "a.mxd", File.ReadAllText(Path.Combine(right, "a.mxd")));
            Assert.Equal(right + "b.mxd", File.ReadAllText(Path.Combine(left, "b.mxd")));
            // A second comparison finding nothing shows that both folders now hold the same .mxd
            // files.
            Assert.True(new FileSyncComparer().Compare(left, right, "*.mxd").IsEmpty());
        }
    }
}
