/*
 * Declares binding WinForms buttons to acts, given by name or as IAct, and filling combo boxes
 * from ComboBoxProps, optionally with a selection-changed handler.
 */
using BrisaVo.Core.State;
using System;
using System.Windows.Forms;

namespace BrisaVo.Core.Forms
{
    public interface IUiBinder
    {
        void BindClick(Button button, string act);

        /// <summary>
        /// Simplified Act for new devs :)
        /// </summary>
        void BindClick(Button button, IAct act);

        void UpdateComboBox<T>(ComboBoxProps<T> props, ComboBox control);
        void UpdateComboBox<T>(ComboBoxProps<T> props, ComboBox control, EventHandler selectedIndexChanged);
    }
}
