/*
 * Runs actions on the thread that owns the given control: directly when already on it, otherwise
 * through Invoke or BeginInvoke.
 */
using System;
using System.Windows.Forms;

namespace BrisaVo.Core.Tools
{
    public class UiThread : IUiThread
    {
        private readonly Control _control;

        public UiThread(Control control)
        {
            _control = control;
        }

        /// <summary>
        /// Blocks until the action has run. When called from another thread, the action is skipped
        /// if the control is disposed.
        /// </summary>
        public void Execute(Action action)
        {
            if (_control.InvokeRequired)
            {
                if (_control.IsDisposed == false)
                    _control.Invoke(action);
            }
            else
                action();
        }

        /// <summary>
        /// When called off the UI thread, queues the action and returns at once.
        /// </summary>
        public void ExecuteAsync(Action action)
        {
            if (_control.InvokeRequired)
                _control.BeginInvoke(action);
            else
                action();
        }
    }
}
