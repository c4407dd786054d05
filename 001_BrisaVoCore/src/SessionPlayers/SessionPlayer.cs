using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrisaVo.Core.Acts;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Painters;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.State;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Exceptions;

namespace BrisaVo.Core.SessionPlayers
{
    /// <summary>
    /// Records sessions from a device and replays them, drawing each frame to its painters. The
    /// painters are assigned and drawn through the invoke delegate, so they run on the thread
    /// that owns them; recording and replay run on a worker thread.
    /// </summary>
    public class SessionPlayer : ISessionPlayer
    {
        /// <summary>
        /// Longest pause between two replayed frames, so a gap in the time stamps does not hold
        /// the replay.
        /// </summary>
        private const int MaxReplayWaitMs = 1000;

        private readonly Action<Action> _uiInvoke;
        private readonly IDispatcher _dispatcher;
        private readonly ISessionRecorder _recorder;
        private readonly SessionFactory _sessionFactory;
        private readonly List<IPainter> _painters = new List<IPainter>();

        private ISession _session;
        private IFormulaArchivePack _formulaArchive;
        private PlayerStatus _status;
        private volatile bool _stopRequested;
        private int _currentPosition;

        public SessionPlayer(Action<Action> uiInvoke, IDispatcher dispatcher)
        {
            _uiInvoke = uiInvoke;
            _dispatcher = dispatcher;
            _recorder = Di.Get<ISessionRecorder>();
            _sessionFactory = new SessionFactory(new SessionStoreFactory(new Sessions.FrameProcessorFactory()), new SessionMaskCopier());
            // Painters ask for TOGGLE_PAINTER acts; a dispatcher that takes executors hands them
            // to the player.
            (dispatcher as IActExecutorSubscriber)?.Subscribe(new TogglePainterActExecutor(this, uiInvoke, dispatcher));
        }

        public PlayerStatus State => _status;

        public PlayerStatus Status => _status;

        /// <summary>
        /// Number of the frame the painters show.
        /// </summary>
        public int CurrentPosition => _currentPosition;

        public ISession GetSession()
        {
            return _session;
        }

        public void AddPainter(IPainter painter)
        {
            lock (_painters)
            {
                _painters.Add(painter);
            }
            if (_session != null)
            {
                _uiInvoke(() => painter.Assign(this, _formulaArchive));
            }
        }

        /// <summary>
        /// A performer is driven like a painter, with the session's formula pack.
        /// </summary>
        public void AddPainter(IPlayerPerformer performer)
        {
            AddPainter(new PerformerPainter(performer));
        }

        /// <summary>
        /// Removes every painter with the name; the painters are not disposed.
        /// </summary>
        public void RemovePainter(string name)
        {
            lock (_painters)
            {
                _painters.RemoveAll(p => p.Name == name);
            }
        }

        public IPainter GetPainter(string name)
        {
            lock (_painters)
            {
                return _painters.FirstOrDefault(p => p.Name == name);
            }
        }

        public void EnablePainter(IPainter painter)
        {
            painter.Enable();
            painter.Show();
            _dispatcher.Dispatch(new PainterVisibilityAction(painter.Name, true));
        }

        public void DisablePainter(IPainter painter)
        {
            painter.Disable();
            painter.Hide();
            _dispatcher.Dispatch(new PainterVisibilityAction(painter.Name, false));
        }

        /// <summary>
        /// Positions outside the session are moved to its first or last frame.
        /// </summary>
        public void SetCurrentPosition(int position)
        {
            var session = _session;
            if (session == null)
            {
                return;
            }
            _currentPosition = Math.Max(0, Math.Min(position, session.FramesCount - 1));
            session.CurrentFrameNo = _currentPosition;
        }

        public void ReDraw()
        {
            if (_session == null)
            {
                return;
            }
            Draw(_currentPosition);
        }

        /// <summary>
        /// Makes a new session for the device; it becomes the player's session when its recording
        /// starts. Masks the user drew on the current session are carried over.
        /// </summary>
        public ISessionRecordingStarter PrepareToRecord(IEldedexDevice device, string name)
        {
            var session = _sessionFactory.Create(device, device.GetDeviceInfo(), name, _session?.Masks);
            return new SessionRecordingStarter(this, device, session);
        }

        /// <summary>
        /// Draws the session's frames from the current position to the last one, at the pace of
        /// their time stamps, until the end or Stop. A replay that starts at the last frame starts
        /// over from the first.
        /// </summary>
        public Task Replay(ISession session)
        {
            _stopRequested = false;
            SetStatus(PlayerStatus.Replay);
            return Task.Run(() =>
            {
                try
                {
                    if (session != _session)
                    {
                        SetSession(session);
                    }
                    var first = _currentPosition >= session.FramesCount - 1 ? 0 : _currentPosition;
                    for (int i = first; i < session.FramesCount && !_stopRequested; i++)
                    {
                        if (i > first)
                        {
                            var wait = session.GetFrameInfo(i).TimeStamp - session.GetFrameInfo(i - 1).TimeStamp;
                            Thread.Sleep((int)Math.Max(0, Math.Min(wait.TotalMilliseconds, MaxReplayWaitMs)));
                            if (_stopRequested) break;
                        }
                        SetCurrentPosition(i);
                        Draw(i);
                    }
                }
                finally
                {
                    SetStatus(PlayerStatus.Idle);
                    _dispatcher.Dispatch(Act.PLAYER_STOPPED);
                }
            });
        }

        /// <summary>
        /// Ends the recording or replay that runs; its task ends once the device is released.
        /// </summary>
        public void Stop()
        {
            _stopRequested = true;
        }

        /// <summary>
        /// The status is Record from this call on, before the device is connected.
        /// </summary>
        internal Task Record(IEldedexDevice device, ISession session)
        {
            _stopRequested = false;
            SetStatus(PlayerStatus.Record);
            return Task.Run(() =>
            {
                try
                {
                    SetSession(session);
                    _dispatcher.Dispatch(Act.RECORDING_STARTED);
                    _recorder.Record(device, session, () => _stopRequested, position =>
                    {
                        SetCurrentPosition(position);
                        Draw(position);
                    });
                }
                finally
                {
                    SetStatus(PlayerStatus.Idle);
                    _dispatcher.Dispatch(Act.PLAYER_STOPPED);
                }
            });
        }

        private void SetSession(ISession session)
        {
            _session = session;
            _formulaArchive = new FormulaArchivePack(session.FormulaPack);
            _currentPosition = 0;
            _uiInvoke(() =>
            {
                foreach (var painter in GetPainters())
                {
                    painter.Assign(this, _formulaArchive);
                }
            });
        }

        private void SetStatus(PlayerStatus status)
        {
            _status = status;
            _uiInvoke(() =>
            {
                foreach (var painter in GetPainters().OfType<PerformerPainter>())
                {
                    painter.Performer.ChangeStatus(status);
                }
            });
        }

        /// <summary>
        /// Draws the frame to the active painters; a painter's StopSessionException ends the
        /// recording or replay.
        /// </summary>
        private void Draw(int position)
        {
            _uiInvoke(() =>
            {
                try
                {
                    foreach (var painter in GetPainters().Where(p => p.IsActive))
                    {
                        painter.Draw(position);
                    }
                }
                catch (StopSessionException)
                {
                    _stopRequested = true;
                }
            });
        }

        private List<IPainter> GetPainters()
        {
            lock (_painters)
            {
                return _painters.ToList();
            }
        }
    }
}
