/*
 * A small fixed dialog with X and Y spin boxes and OK and Cancel buttons; the caller shows it and,
 * after OK, reads Position, which turns the two decimal values into ints.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BrisaVo.Core.Forms
{
    /// <summary>
    /// Asks where a calibration smaller than the frame is placed in it. The constructor takes the
    /// largest offset (frame size minus calibration size); Position is the offset chosen.
    /// </summary>
    public class AddCalibrationForm : Form
    {
        public AddCalibrationForm(Point maxPosition)
        {
            InitializeComponent();

            // Min and Max also handle a negative offset: X = -5 gives -5..0, X = 30 gives 0..30;
            // zero lies in every range, so the starting value stays valid.
            xNumericUpDown.Minimum = Math.Min(0, maxPosition.X);
            xNumericUpDown.Maximum = Math.Max(0, maxPosition.X);
            yNumericUpDown.Minimum = Math.Min(0, maxPosition.Y);
            yNumericUpDown.Maximum = Math.Max(0, maxPosition.Y);
        }

        public Point Position
        {
            get { return new Point((int)xNumericUpDown.Value, (int)yNumericUpDown.Value); }
        }

        private void InitializeComponent()
        {
            this.xLabel = new Label();
            this.xNumericUpDown = new NumericUpDown();
            this.yLabel = new Label();
            this.yNumericUpDown = new NumericUpDown();
            this.okButton = new Button();
            this.cancelButton = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.xNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.yNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // xLabel
            // 
            this.xLabel.AutoSize = true;
            this.xLabel.Location = new Point(12, 15);
            this.xLabel.Name = "xLabel";
            this.xLabel.Size = new Size(17, 13);
            this.xLabel.TabIndex = 0;
            this.xLabel.Text = "X:";
            // 
            // xNumericUpDown
            // 
            this.xNumericUpDown.Location = new Point(40, 12);
            this.xNumericUpDown.Name = "xNumericUpDown";
            this.xNumericUpDown.Size = new Size(80, 20);
            this.xNumericUpDown.TabIndex = 1;
            // 
            // yLabel
            // 
            this.yLabel.AutoSize = true;
            this.yLabel.Location = new Point(12, 41);
            this.yLabel.Name = "yLabel";
            this.yLabel.Size = new Size(17, 13);
            this.yLabel.TabIndex = 2;
            this.yLabel.Text = "Y:";
            // 
            // yNumericUpDown
            // 
            this.yNumericUpDown.Location = new Point(40, 38);
            this.yNumericUpDown.Name = "yNumericUpDown";
            this.yNumericUpDown.Size = new Size(80, 20);
            this.yNumericUpDown.TabIndex = 3;
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(12, 70);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(73, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(91, 70);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(73, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // AddCalibrationForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(176, 105);
            this.Controls.Add(this.xLabel);
            this.Controls.Add(this.xNumericUpDown);
            this.Controls.Add(this.yLabel);
            this.Controls.Add(this.yNumericUpDown);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "AddCalibrationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Calibration position";
            ((System.ComponentModel.ISupportInitialize)(this.xNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.yNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Label xLabel;
        private NumericUpDown xNumericUpDown;
        private Label yLabel;
        private NumericUpDown yNumericUpDown;
        private Button okButton;
        private Button cancelButton;
    }
}
