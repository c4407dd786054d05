/*
 * Windows Forms dialog with a list of group names on the left and a property grid on the right. It
 * turns list picks and the OK and calibration buttons into events and keeps no data of its own. A
 * subscriber to ItemChanged fills the grid by calling UpdateProperties with the view model it
 * wants shown. OK and Cancel also close the dialog through their DialogResult.
 */
using System;
using System.Windows.Forms;
using BrisaVo.Core.Forms.SessionPropertyGrid;

namespace BrisaVo.Core.Forms.DevicePropertyGrid {
    /// <summary>
    /// Lists the settings groups of a device and edits the picked group in a property grid. The
    /// presenter does the work: the form only reports which group is picked and which button is
    /// pressed.
    /// </summary>
    public class DevicePropertyGridForm : Form {

        public DevicePropertyGridForm() {
            InitializeComponent();
        }

        /// <summary>
        /// Raised with the name of the group picked in the list.
        /// </summary>
        public event Action<string> ItemChanged;

        public event Action OkClicked;

        public event Action ManageClicked;

        /// <summary>
        /// Subscribe to ItemChanged before calling this, because selecting the first name raises it
        /// at once through SelectedIndexChanged. An empty array leaves nothing selected and the
        /// grid unchanged.
        /// </summary>
        public void UpdateList(string[] names) {
            itemsListBox.Items.Clear();
            itemsListBox.Items.AddRange(names);
            if (names.Length > 0) {
                itemsListBox.SelectedIndex = 0;
            }
        }

        public void UpdateProperties(BasePropertyGridVm vm) {
            propertyGrid.SelectedObject = vm;
        }

        private void ItemsListBoxSelectedIndexChanged(object sender, EventArgs e) {
            // The check skips changes that leave nothing selected, so ItemChanged always gets a
            // name.
            if (itemsListBox.SelectedItem != null) {
                ItemChanged?.Invoke((string) itemsListBox.SelectedItem);
            }
        }

        private void OkButtonClick(object sender, EventArgs e) {
            OkClicked?.Invoke();
        }

        private void ManageButtonClick(object sender, EventArgs e) {
            ManageClicked?.Invoke();
        }

        private void InitializeComponent() {
            this.itemsListBox = new ListBox();
            this.propertyGrid = new PropertyGrid();
            this.manageButton = new Button();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // itemsListBox
            // 
            this.itemsListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.itemsListBox.Location = new System.Drawing.Point(6, 6);
            this.itemsListBox.Name = "itemsListBox";
            this.itemsListBox.Size = new System.Drawing.Size(160, 355);
            this.itemsListBox.TabIndex = 0;
            this.itemsListBox.SelectedIndexChanged += new EventHandler(this.ItemsListBoxSelectedIndexChanged);
            // 
            // propertyGrid
            // 
            this.propertyGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.propertyGrid.Location = new System.Drawing.Point(172, 6);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Size = new System.Drawing.Size(400, 355);
            this.propertyGrid.TabIndex = 1;
            // 
            // manageButton
            // 
            this.manageButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.manageButton.Location = new System.Drawing.Point(6, 369);
            this.manageButton.Name = "manageButton";
            this.manageButton.Size = new System.Drawing.Size(130, 23);
            this.manageButton.TabIndex = 2;
            this.manageButton.Text = "Calibration settings...";
            this.manageButton.UseVisualStyleBackColor = true;
            this.manageButton.Click += new EventHandler(this.ManageButtonClick);
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(418, 369);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.OkButtonClick);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(497, 369);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // DevicePropertyGridForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(578, 398);
            this.Controls.Add(this.itemsListBox);
            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(this.manageButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Name = "DevicePropertyGridForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Device settings";
            this.ResumeLayout(false);
        }

        private ListBox itemsListBox;
        private PropertyGrid propertyGrid;
        private Button manageButton;
        private Button okButton;
        private Button cancelButton;
    }
}
