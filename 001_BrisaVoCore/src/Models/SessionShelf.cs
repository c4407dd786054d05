/*
 * Keeps the list of open sessions and which one is current, and reports changes through the
 * dispatcher as SessionListWasChanged and CurrentSessionWasChanged acts. Adding, loading and
 * deleting each dispatch one list-change act. A current-change act goes out only when the current
 * reference actually differs. Loading reads files through SessionFile, marks each loaded session
 * as saved, then makes the last one current. Deleting clears the current session if it was
 * removed, cleans its unsaved video files, and then falls back to the last remaining session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.Core.Acts;
using BrisaVo.Core.Files;
using BrisaVo.Core.State;
using BrisaVo.SDK;
using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.Models
{
    internal class SessionShelf : ISessionShelf
    {
        private readonly IDispatcher _dispatcher;
        private ISession _current;
        private readonly List<ISession> _sessions = new List<ISession>();


        public SessionShelf(IDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public IList<ISession> Get()
        {
            // Returns the shelf's own list, not a copy, so changes made through it bypass
            // dispatching.
            var result = _sessions;
            return result;
        }

        public void Add(ISessionData data)
        {
            // The new Session wraps the data without a store.
            Add(new Session(data));
        }

        public void Add(ISession session)
        {
            _sessions.Add(session);
            DispatchSessionListChanged();
        }

        public ISession GetCurrent()
        {
            var session = GetCurrentSessionInternal();
            return session;
        }

        public void DeleteByNames(IEnumerable<String> items)
        {
            // A name with no match becomes null, which DeleteSession skips. Select is lazy, so
            // each lookup runs inside the deletion loop.
            IEnumerable<ISession> sessions = items.Select(FindSessionByName);
            DeleteSessions(sessions);
        }

        public void DeleteCurrent()
        {
            // When there is no current session, the array holds null, which is skipped, but the
            // list-change act is still dispatched.
            DeleteSessions(new[] { GetCurrentSessionInternal() });
        }

        public void LoadSessions(IEnumerable<string> items)
        {
            LoadSessionsCore(items);
            DispatchSessionListChanged();
            SetLastSessionAsCurrent();
        }

        public void SetCurrent(String sessionName)
        {
            // Only an exact name match changes the current session. An unknown name leaves it as
            // it is and dispatches nothing.
            var session = _sessions.FirstOrDefault(i => i.Name == sessionName);
            if (session != null)
            {
                SetCurrentSession(session);
            }
        }

        private void SetLastSessionAsCurrent()
        {
            // The current session becomes null when the list is empty.
            SetCurrentSession(_sessions.LastOrDefault());
        }

        private void SetCurrentSession(ISession session)
        {
            var lastSession = GetCurrentSessionInternal();
            _current = session;
            DispatchCurrentSessionChanged(lastSession);
        }

        private void LoadSessionsCore(IEnumerable<string> items)
        {
            // Load errors are ignored, so a session that fails to load is simply absent from the
            // list.
            var onError = new Action<Exception>(i => { });
            // Each loaded session is added without its own dispatch. LoadSessions sends a single
            // list-change act afterwards.
            new SessionFile().Load(items, new Action<ISession>(OnSessionAvailableInternal), onError);
        }

        private void DispatchSessionListChanged()
        {
            var sessions = Get();
            _dispatcher.Dispatch(Act.SessionListWasChanged(sessions));
        }

        private void DispatchCurrentSessionChanged(ISession sessionLast)
        {
            var current = GetCurrentSessionInternal();
            // Sessions are compared by reference, so selecting the current session again
            // dispatches nothing.
            if (current != sessionLast)
            {
                _dispatcher.Dispatch(Act.CurrentSessionWasChanged(current));
            }
        }

        private ISession GetCurrentSessionInternal()
        {
            var current = this._current;
            return current;
        }

        private ISession FindSessionByName(String name)
        {
            var session = _sessions.FirstOrDefault(i => i.Name == name);
            return session;
        }

        private void DeleteSessions(IEnumerable<ISession> sessions)
        {
            // The current session is captured before deleting so SelectCurrentIfNone can tell
            // whether it changed.
            var lastSession = GetCurrentSessionInternal();
            foreach (var session in sessions)
            {
                DeleteSession(session);
            }
            DispatchSessionListChanged();
            SelectCurrentIfNone(lastSession);
        }

        private void SelectCurrentIfNone(ISession lastSession)
        {
            // This runs only when the current session was deleted or none existed. For example,
            // with A, B and C open and B current, deleting B makes C current and dispatches the
            // change.
            if (_current == null)
            {
                _current = _sessions.LastOrDefault();
                DispatchCurrentSessionChanged(lastSession);
            }
        }

        private void DeleteSession(ISession session)
        {
            if (session == null)
            {
                return;
            }
            this._sessions.Remove(session);

            if (this._current == session)
            {
                this._current = null;
            }

            // Unsaved video files of the removed session are cleaned through VideoFile.
            new VideoFile().CleanUnsavedFiles(session);
        }

        private void OnSessionAvailableInternal(ISession session)
        {
            // если сессия сохранялась значит уже есть на диске и не надо этого делать
            session.IsSaved = true;
            _sessions.Add(session);
        }
    }
}
