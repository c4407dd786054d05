/*
 * A track bar that shows text labels spread evenly across its width below the slider. setLabels
 * replaces the labels, which are child controls, and each resize recomputes their positions. The
 * invalidate and paint handlers redraw the labels whenever the track bar redraws, so the labels
 * stay visible over it.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BrisaVo.Core {
    public class TrackBarWithLabels : TrackBar
    {
        private List<Label> labels = new List<Label>();
        IContainer components = null;

        public TrackBarWithLabels()
            : base()
        {
        }

        /// <summary>
        /// Removes and disposes the old labels first, so repeated calls leave no stale controls
        /// behind. A null or empty array leaves the control with no labels.
        /// </summary>
        public void setLabels(string[] values)
        {
            foreach (var old in labels)
            {
                this.Controls.Remove(old);
                old.Dispose();
            }
            if (values == null || 0 == values.Length)
            {
                labels = new List<Label>();
            }
            else
            {
                var count = values.Length;
                labels = new List<Label>(count);
                for (int i = 0; i < count; i++)
                {
                    Label label = new Label();
                    label.Text = values[i];
                    label.AutoSize = true;
                    labels.Add(label);
                    this.Controls.Add(label);
                    // BringToFront keeps the label above the track bar's own drawing.
                    label.BringToFront();
                }
                fixLabelPositions();
            }
        }
        protected override void OnInvalidated(System.Windows.Forms.InvalidateEventArgs e)
        {
            base.OnInvalidated(e);
            foreach (var label in labels)
                label.Invalidate();
        }
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (var label in labels)
                label.Refresh();
        }
        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            fixLabelPositions();
        }
        /// <summary>
        /// Places every label at seven twelfths of the control's height. The positions are
        /// recomputed after each setLabels call and on every resize.
        /// </summary>
        private void fixLabelPositions()
        {
            for (int i = 0; i < labels.Count; i++)
            {
                // Leaves a 12 px margin on each side and centres each label on its slot. With
                // Width 224 and 3 labels the centres fall at 12, 112 and 212. A single label is
                // centred at 12.
                labels[i].Location = new System.Drawing.Point(12 + (this.Width - 24) * i / System.Math.Max(1, labels.Count - 1) - labels[i].Width / 2,
                                                              this.Height * 7 / 12);
            }
        }
        /// <summary>
        /// Disposes the components container, if one is set, before disposing the base track bar.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    
    }
}
