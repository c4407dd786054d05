// Records a short session from the plate of the driver file (.mxd) given on the command line while
// a 2D map and a chart draw it, and saves it as .mxs beside the driver; given an .mxs, replays it
// in the same window.
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using BrisaVo.Core;
using BrisaVo.Core.Configs;
using BrisaVo.Core.Files;
using BrisaVo.Core.Painters.Charts;
using BrisaVo.Core.Painters.Painter2Ds;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.State;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Tools;
using Unity;

namespace BrisaVo.Example
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            IocCoreModule.Register();
            var store = new FormStore<ExampleState>(new ExampleReducer());
            Ioc.Container.RegisterInstance<IDispatcher>(store.Dispatcher);
            Ioc.Container.RegisterInstance<ICommandSubscriber>(store);

            var form = new Form { Text = "BrisaVo example", Width = 1000, Height = 500 };
            var split = new SplitContainer { Dock = DockStyle.Fill, SplitterDistance = 500 };
            form.Controls.Add(split);
            var player = new SessionPlayer(a => form.Invoke(a), store.Dispatcher);
            player.AddPainter(new Painter2D(split.Panel1));
            player.AddPainter(new ChartPainter(split.Panel2, store.Dispatcher));

            string path = args[0];
            form.Shown += async (s, e) =>
            {
                if (FileFormat.IsMxs(path))
                {
                    await player.Replay(new SessionFile().Load(path));
                }
                else
                {
                    var device = SdkServiceLocator.MxdFileLoader().Load<IEldedexDevice>(path);
                    var recording = player.PrepareToRecord(device, Path.GetFileNameWithoutExtension(path));
                    var recorded = recording.StartRecording();
                    await Task.Delay(3000);
                    player.Stop();
                    await recorded;
                    new SessionFile().Save(Path.ChangeExtension(path, FileFormat.Mxs), recording.Session);
                    Console.WriteLine($"{recording.Session.FramesCount} frames saved to {Path.ChangeExtension(path, FileFormat.Mxs)}");
                }
                form.Close();
            };
            Application.Run(form);
        }

        private class ExampleState : IState
        {
            public int StateId { get; set; }
        }

        private class ExampleReducer : IReducer<ExampleState>
        {
            public ExampleState GetInitial() => new ExampleState();

            public ExampleState Reduce(ExampleState state, IAct act) => new ExampleState { StateId = state.StateId + 1 };
        }
    }
}
