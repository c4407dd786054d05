/*
 * Sends acts to the actions subscribed under each act's code. Subscribe and unsubscribe change the
 * map under one lock. Execute looks up each act's code and copies its action list under that same
 * lock. It then calls the copied actions outside the lock.
 */
using System;
using System.Collections.Generic;

namespace BrisaVo.Core.State
{
    /// <summary>
    /// Calls the actions subscribed to an act's code for every act of the batch, in the order the
    /// acts arrived.
    /// </summary>
    internal class CommandMiddleware<TState> : IStoreMiddleware<TState> where TState : IState
    {
        private readonly object _lockObject = new object();
        /// <summary>
        /// A code's list is created on its first subscription and is never removed, so
        /// unsubscribing every action leaves an empty list that Execute just iterates.
        /// </summary>
        private readonly Dictionary<string, List<Action<IAct>>> _commands = new Dictionary<string, List<Action<IAct>>>();

        public void SubscribeCommand(string act, Action<IAct> action)
        {
            lock (_lockObject)
            {
                if (!_commands.TryGetValue(act, out var actions))
                {
                    actions = new List<Action<IAct>>();
                    _commands.Add(act, actions);
                }
                actions.Add(action);
            }
        }

        public void UnSubscribeCommand(string act, Action<IAct> action)
        {
            lock (_lockObject)
            {
                if (_commands.TryGetValue(act, out var actions))
                {
                    // List.Remove drops only the first equal delegate, so an action subscribed
                    // twice stays subscribed once.
                    actions.Remove(action);
                }
            }
        }

        public void Execute(IList<IAct> acts, TState state)
        {
            foreach (var act in acts)
            {
                List<Action<IAct>> actions;
                lock (_lockObject)
                {
                    if (!_commands.TryGetValue(act.Code, out actions))
                    {
                        continue;
                    }
                    // The copy lets an action subscribe or unsubscribe while it runs without
                    // changing the list being enumerated, and the lock is not held while
                    // subscriber code runs.
                    actions = new List<Action<IAct>>(actions);
                }
                foreach (var action in actions)
                {
                    action(act);
                }
            }
        }
    }
}
