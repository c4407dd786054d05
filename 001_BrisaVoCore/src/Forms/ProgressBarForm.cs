/*
 * Modal strip holding one docked progress bar and titled by the caption. It shows no close button,
 * so the code that runs the job closes it.
 */
using System.Windows.Forms;

namespace BrisaVo.Core.Forms
{
	/// <summary>
	/// Modal window with a progress bar, shown while a background job runs; the job closes it.
	/// </summary>
	public class ProgressBarForm : Form
	{
		public ProgressBar progressBar;

		public ProgressBarForm(string caption)
		{
			InitializeComponent();
			Text = caption;
		}

		private void InitializeComponent()
		{
			progressBar = new System.Windows.Forms.ProgressBar();
			SuspendLayout();
			progressBar.Dock = System.Windows.Forms.DockStyle.Fill;
			progressBar.Name = "progressBar";
			progressBar.TabIndex = 0;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(320, 24);
			ControlBox = false;
			base.Controls.Add(progressBar);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			base.Name = "ProgressBarForm";
			base.Padding = new System.Windows.Forms.Padding(3);
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			ResumeLayout(false);
		}
	}
}
