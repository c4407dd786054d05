/*
 * A modal dialog that edits a drawn mask's name, color and shaded flag directly on the mask object
 * it is given. The constructor fills the controls from the mask and stores three callbacks.
 * isExtistsMaskName checks whether a name is taken, showMasksList opens the mask list, and
 * updateMonitorState runs after an accepted edit. A color change is written to the mask as soon as
 * it is picked. Name and shaded changes are written only when OK passes the reserved-name and
 * duplicate-name checks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BrisaVo.Core.Masks
{
    internal class DrawnMaskEditForm : Form
    {
        private readonly DrawnMask drawnMask;
        private readonly Func<string, bool> isExtistsMaskName;
        private readonly Action showMasksList;
        private readonly Action updateMonitorState;
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private TextBox textBoxName;
        private ColorDialog colorDialog;
        private CheckBox checkBoxShaded;
        private TextBox textBoxColor;
        private Label label2;
        private Button buttonOk;
        private Button buttonCancel;
        private LinkLabel linkLabel;

        public DrawnMaskEditForm(DrawnMask mask, Func<string, bool> p, Action x, Action y)
        {
            this.InitializeComponent();
            this.drawnMask = mask;
            this.isExtistsMaskName = p;
            this.showMasksList = x;
            this.updateMonitorState = y;
            this.textBoxName.Text = mask.Name;
            // A mask whose current name is reserved gets a disabled name box, so it cannot be
            // renamed.
            this.textBoxName.Enabled = !DrawnMask.IsNameReserved(mask.Name);
            this.textBoxColor.BackColor = mask.Color;
            this.checkBoxShaded.Checked = mask.Shaded;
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
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.colorDialog = new System.Windows.Forms.ColorDialog();
            this.checkBoxShaded = new System.Windows.Forms.CheckBox();
            this.textBoxColor = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Имя:";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(45, 6);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(170, 20);
            this.textBoxName.TabIndex = 1;
            // 
            // checkBoxShaded
            // 
            this.checkBoxShaded.AutoSize = true;
            this.checkBoxShaded.Location = new System.Drawing.Point(152, 35);
            this.checkBoxShaded.Name = "checkBoxShaded";
            this.checkBoxShaded.Size = new System.Drawing.Size(63, 17);
            this.checkBoxShaded.TabIndex = 2;
            this.checkBoxShaded.Text = "Шейд";
            this.checkBoxShaded.UseVisualStyleBackColor = true;
            // 
            // textBoxColor
            // 
            this.textBoxColor.Location = new System.Drawing.Point(45, 35);
            this.textBoxColor.Name = "textBoxColor";
            this.textBoxColor.ReadOnly = true;
            this.textBoxColor.Size = new System.Drawing.Size(49, 20);
            this.textBoxColor.TabIndex = 4;
            this.textBoxColor.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 39);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(31, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Цвет";
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.buttonOk.Location = new System.Drawing.Point(59, 121);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 6;
            this.buttonOk.Text = "ОК";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(140, 121);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Отмена";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // linkLabel
            // 
            this.linkLabel.AutoSize = true;
            this.linkLabel.Location = new System.Drawing.Point(177, 88);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Size = new System.Drawing.Size(38, 13);
            this.linkLabel.TabIndex = 8;
            this.linkLabel.TabStop = true;
            this.linkLabel.Text = "Маски";
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // DrawnMaskEditForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(227, 156);
            this.ControlBox = false;
            this.Controls.Add(this.linkLabel);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxColor);
            this.Controls.Add(this.checkBoxShaded);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "DrawnMaskEditForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Редактировать";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // This check only runs while the box is enabled, and it rejects any typed name that
            // IsNameReserved reports as reserved.
            bool isEmptyName = this.textBoxName.Enabled && DrawnMask.IsNameReserved(this.textBoxName.Text);
            if (isEmptyName)
            {
                MessageBox.Show("Имя маски \"" + this.textBoxName.Text + "\" зарезервировано", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Keeping the mask's own current name never counts as a clash, so isExtistsMaskName is
            // asked only about a changed name; a true answer blocks the save.
            var isUnique = !this.drawnMask.Name.Equals(this.textBoxName.Text) && this.isExtistsMaskName(this.textBoxName.Text);
            if (isUnique)
            {
                MessageBox.Show("Имя маски \"" + this.textBoxName.Text + "\" уже существует", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Color is not assigned here because btnColor_Click has already stored it on the mask.
            this.drawnMask.Name = this.textBoxName.Text;
            this.drawnMask.Shaded = this.checkBoxShaded.Checked;
            this.updateMonitorState();
            this.DialogResult = DialogResult.OK;
        }

        private void btnColor_Click(object sender, EventArgs e)
        {
            this.colorDialog.Color = this.drawnMask.Color;
            this.colorDialog.ShowDialog();
            // The mask is changed at once, so pressing Cancel afterwards does not undo the new
            // color.
            this.drawnMask.Color = this.colorDialog.Color;
            this.textBoxColor.BackColor = this.drawnMask.Color;
        }

        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The dialog closes with OK but does not save the edited name or shaded flag.
            this.showMasksList();
            this.DialogResult = DialogResult.OK;
        }
    }
}
