/*
 * Thins a session's frames after asking the user. It warns when there is nothing to thin, asks a
 * Yes/No/Cancel question, runs the removal under a progress control, and finally reports the new
 * frame count.
 */
using System.Windows.Forms;
using BrisaVo.Core.ProgressControls;
using BrisaVo.Core.Sessions;
using Message = BrisaVo.Core.Localization.Message;
using BrisaVo.Core.Models;

namespace BrisaVo.Core.Tools
{
    internal class ThinOutTool : IThinOutTool
    {
        public void ThinOut(ISession session)
        {
            if (session == null || session.FramesCount == 0)
            {
                MessageBox.Show(Message.ThereAreNotFramesToThinOut, Message.MessageBoxHeadline,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            var dialogResult = MessageBox.Show(
                string.Format(Message.DeleteAlternateFramesConfirmationMessage, session.FramesCount),
                Message.MessageBoxHeadline,
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            // No and Cancel both leave the session untouched.
            if (dialogResult != DialogResult.Yes)
                return;

            ProgressControl.ShowProgress(() => thinOutFrames(session), Message.MessageBoxHeadline);

            MessageBox.Show(string.Format(Message.FramesHasBeenThinnedOut, session.FramesCount),
                Message.MessageBoxHeadline, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Keeps frame 0, removes the block that starts at index 1, and then repeats one index
        /// further on. Each Remove shrinks FramesCount and shifts later frames down, so index i
        /// then holds the frame that followed the removed block. As a result, every pass keeps one
        /// frame and drops the next block. The loop re-reads FramesCount on each pass and stops
        /// once fewer than step + 2 frames remain from index i.
        /// </summary>
        private void thinOutFrames(ISession session)
        {
            var step = 9;
            for (var i = 1; i + step + 1 < session.FramesCount; i++)
            {
                var range = new Range(i, i + step);
                session.Remove(range);
            }
        }
    }
}
