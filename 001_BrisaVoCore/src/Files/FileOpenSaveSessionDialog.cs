/*
 * Shows a save dialog for a session and turns the user's choice into an EldedexFile holding the
 * chosen path and a content type derived from the session data and the selected filter.
 */
using System.Windows.Forms;
using BrisaVo.Dialogs;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.Localization;

namespace BrisaVo.Core.Files
{
    internal class FileOpenSaveSessionDialog : IOpenSaveSessionDialog
    {
        public FileOpenSaveSessionDialog()
        {
        }

        public EldedexFile GetSavePath(Sessions.ISession session)
        {
            var saveFileDialog = GetSaveFileDialog(session);
            var result = saveFileDialog.ShowDialog();

            if (result == DialogResult.OK)
            {
                var path = new EldedexFile
                {
                    Path = saveFileDialog.FileName,
                    ContentType = GetSessionFileType(session.Data, saveFileDialog.FilterIndex)
                };

                return path;
            }

            // Returns null when the dialog is not closed with OK.
            return null;
        }

        /// <summary>
        /// Calibration data always gives Calibration, whatever filter was picked; otherwise the
        /// 1-based filter indexes 3 and 4 mark a selection save.
        /// </summary>
        private FileContentType GetSessionFileType(ISessionData sessionData, int filterIndex)
        {
            if (sessionData is CalibrationSessionData)
            {
                return FileContentType.Calibration;
            }

            if (filterIndex == 3 || filterIndex == 4)
            {
                return FileContentType.SessionSelection;
            }

            return FileContentType.Session;
        }

        private SaveFileDialog GetSaveFileDialog(Sessions.ISession session)
        {
            // The filter list depends on whether the data is calibration data, and the file name
            // is prefilled with the session name.
            var dialog = new SaveFileDialog
            {
                Title = Lang.Dialog.SaveSession,
                Filter = GetFilter(session.Data),
                FileName = session.Name
            };

            return dialog;
        }

        private string GetFilter(ISessionData data)
        {
            var filter = (data is CalibrationSessionData) ? Lang.Dialog.CalibrationExtension : Lang.Dialog.MxmExtension;
            return filter;
        }
    }
}
