/*
 * A designer-built comment bar holds a label, a multiline text box that stretches with the width
 * and a top-right close button, all in one panel that fills the control. bHide and txtComments are
 * public fields, and this class attaches no events to them.
 */
namespace BrisaVo.Core
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Properties;

    public class CommentsControl : UserControl
    {
        private IContainer components = null;
        private Panel panel3;
        public Button bHide;
        private Label label20;
        public TextBox txtComments;

        public CommentsControl()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel3 = new Panel();
            this.label20 = new Label();
            this.bHide = new Button();
            this.txtComments = new TextBox();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            this.panel3.BackColor = SystemColors.Control;
            this.panel3.Controls.Add((Control)this.label20);
            this.panel3.Controls.Add((Control)this.bHide);
            this.panel3.Controls.Add((Control)this.txtComments);
            this.panel3.Dock = DockStyle.Fill;
            this.panel3.Location = new Point(0, 0);
            this.panel3.Margin = new Padding(0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(665, 40);
            this.panel3.TabIndex = 49;
            this.label20.AutoSize = true;
            this.label20.Location = new Point(4, 8);
            this.label20.Name = "label20";
            this.label20.Size = new Size(59, 13);
            this.label20.TabIndex = 45;
            this.label20.Text = "Комментарий:";
            this.bHide.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.bHide.Image = (Image)Resources.xbuttonOn;
            this.bHide.Location = new Point(634, 8);
            this.bHide.Name = "bHide";
            this.bHide.Size = new Size(24, 24);
            this.bHide.TabIndex = 48;
            this.bHide.UseVisualStyleBackColor = true;
            this.txtComments.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtComments.BorderStyle = BorderStyle.FixedSingle;
            this.txtComments.Location = new Point(70, 2);
            this.txtComments.Margin = new Padding(4);
            this.txtComments.Multiline = true;
            this.txtComments.Name = "txtComments";
            this.txtComments.ScrollBars = ScrollBars.Vertical;
            this.txtComments.Size = new Size(557, 35);
            this.txtComments.TabIndex = 46;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add((Control)this.panel3);
            this.Margin = new Padding(0, 0, 0, 2);
            this.Name = "CommentsControl";
            this.Size = new Size(665, 40);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
