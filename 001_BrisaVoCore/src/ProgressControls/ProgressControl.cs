using System;
using System.Windows.Forms;
using BrisaVo.Core.Forms;

namespace BrisaVo.Core.ProgressControls
{
    /// <summary>
    /// Shows a progress window with the given caption while a job runs. The job runs on the
    /// calling (UI) thread, so it may update the caller's controls; its exceptions reach the
    /// caller.
    /// </summary>
    public static class ProgressControl
    {
        public static void ShowProgress(Action action, string caption)
        {
            using (var progressForm = new ProgressBarForm(caption))
            {
                progressForm.progressBar.Style = ProgressBarStyle.Marquee;
                progressForm.Show();
                progressForm.Refresh();
                try
                {
                    action();
                }
                finally
                {
                    progressForm.Close();
                }
            }
        }
    }
}
