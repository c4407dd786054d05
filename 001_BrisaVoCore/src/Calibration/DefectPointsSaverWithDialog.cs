/*
 * Asks the user whether to save detected defective sensels and, if so, where, then hands the
 * chosen path to DefectPointsSaverToFile. A message box reports the defect count against the
 * tested count. A save dialog filtered to .session files then supplies the path, and declining
 * either step leaves nothing written.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BrisaVo.SDK.Models;
using BrisaVo.SDK;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.Core.Calibration
{
    public class DefectPointsSaverWithDialog : IDefectPointsSaver
    {
        public DefectPointsSaverWithDialog()
        {
        }

        public void Save(IList<Point> defectivePoints, FrameMask activeMask, Size size)
        {
            // An empty list returns before any dialog is shown.
            if (defectivePoints.IsEmpty())
            {
                return;
            }
            string text = SelectFilePath(defectivePoints, activeMask, size);
            if (text != null)
            {
                var defectPointsSaverToFile = new DefectPointsSaverToFile(text);
                defectPointsSaverToFile.Save(defectivePoints, activeMask, size);
            }
        }

        private string SelectFilePath(IList<Point> defectivePoints, FrameMask activeMask, Size size)
        {
            // Tested sensels are the mask's active count, or the size's capacity when no mask is
            // given; e.g. 12 defects among 4800 tested give 12 / 4800 = 0.0025.
            int testedCount = activeMask?.GetActiveSenselsCount() ?? size.Capacity();
            double percentage = defectivePoints.Count > 0 ? defectivePoints.Count / (double)testedCount : 0.0;
            string text = $"  {defectivePoints.Count} sensels are detected as \"DEFECTIVE\" from {testedCount} tested sensels.";
            text += $"  Which is {percentage} %.";
            text += "core_prompt_to_save";
            DialogResult dialogResult = MessageBox.Show(text, "\"core_session_saved\".Localize()", MessageBoxButtons.YesNo);
            if (dialogResult == DialogResult.Yes)
            {
                var saveFileDialog = new SaveFileDialog
                {
                    DefaultExt = ".session",
                    Filter = "Sessions (*.session)|*.session",
                    RestoreDirectory = true
                };
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    return saveFileDialog.FileName;
                }
            }
            // Null means the user answered No or cancelled the file dialog, and Save then writes
            // nothing.
            return null;
        }
    }
}
