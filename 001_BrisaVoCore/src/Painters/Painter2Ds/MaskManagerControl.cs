using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using BrisaVo.Core.Acts;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.Tools;
using System.Drawing;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Models;
using BrisaVo.Core.Serialization;
using BrisaVo.Core.State;

namespace BrisaVo.Core.Painters.Painter2Ds
{
    internal partial class MaskManagerControl : UserControl
    {
        private readonly Painter2D painter;
        private readonly IDispatcher dispatcher;
        private BindingSource bindingSource;
        private DrawnMaskCollection masks;
        private readonly CustomMaskSerializer serializer;
        private readonly IErrorDialog error;
        private Size _size;
        
        public MaskManagerControl(Painter2D caller)
        {
            painter = caller;
            dispatcher = Di.Get<IDispatcher>();
            error = Di.Get<IErrorDialog>();
            
            InitializeComponent();
            serializer = Di.Get<CustomMaskSerializer>();
        }
        
        public new void Show()
        {
            base.Show();
        }
        
        public void Update(ISession session)
        {
            if (session == null)
            {
                buttonCreateNewMask.Enabled = false;
                if (masks == null)
                {
                    return;
                }
            }
            else
            {
                buttonCreateNewMask.Enabled = true;
                masks = session.Masks;
                _size = ((FrameMask) session.Masks.Masks[0]).Size;
            }
            bindingSource = null;
            
            RebindMasks();
            SelectCurrentMaskInDataGrid();
            
        }
        
        private void SelectCurrentMaskInDataGrid()
        {
            var currentMask = painter.CurrentMask;
            if(currentMask == null)
            {
                return;
            }

            foreach (DataGridViewRow row in dataGridViewMasks.Rows)
            {
                var mask = (DrawnMask) row.DataBoundItem;
                if (mask.Name == currentMask.Name)
                {
                    row.Selected = true;
                    break;
                }
            }
        }

        private void DeleteMask()
        {
            if (dataGridViewMasks.SelectedRows.Count <= 0)
            {
                return;
            }

            var selected = (DrawnMask) dataGridViewMasks.SelectedRows[0].DataBoundItem;
            var index = dataGridViewMasks.SelectedRows[0].Index;

            masks.Remove(selected);

            index = Math.Min(dataGridViewMasks.Rows.Count - 1, index);

            if (index >= 0)
            {
                dataGridViewMasks.CurrentCell = dataGridViewMasks.Rows[index].Cells[0];
            }
            RebindMasks();
            dispatcher.Dispatch(Act.MASK_CHANGED);
        }

        private void RebindMasks()
        {
            if (bindingSource == null)
            {
                var bindingList = new BindingList<DrawnMask>(masks.Masks);
                bindingSource = new BindingSource(bindingList, null);
                dataGridViewMasks.DataSource = bindingSource;
            }
            else
            {
                bindingSource.ResetBindings(false);
                painter.RedrawFrame();
            }
        }

        private bool NameAlreadyExists(string name)
        {
            return masks.GetByName(name) != null;
        }

        private void ButtonCreateNewMaskClick(object sender, EventArgs eventArgs)
        {
            var name = NextMaskName(null);
            CreateMask(name);
        }

        private string NextMaskName(string prefix)
        {
            var template = prefix.IsEmpty() ? "Mask {0}" : prefix + " {0}";

            var count = 1;
            while (NameAlreadyExists(string.Format(template, count)))
            {
                count++;
            }

            var name = string.Format(template, count);
            return name;
        }

        private void ButtonManageMasksClick(object sender, EventArgs eventArgs)
        {
            dispatcher.Dispatch(Command.TOGGLE_MASK_MANAGER);
        }

        private void DataGridViewMasksCellContentClick(object sender, DataGridViewCellEventArgs dataGridViewCellEventArgs)
        {
            if (dataGridViewMasks.Columns[dataGridViewCellEventArgs.ColumnIndex].Name.Equals("Shaded"))
            {
                var mask = (DrawnMask) dataGridViewMasks.Rows[dataGridViewCellEventArgs.RowIndex].DataBoundItem;
                mask.Active = !(bool) dataGridViewMasks.CurrentCell.Value;
                RebindMasks();
                dispatcher.Dispatch(Act.MASK_CHANGED);
            }
        }

        private void DataGridViewMasksDataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            foreach (DataGridViewRow row in dataGridViewMasks.Rows)
            {
                var cell = row.Cells["Color"];
                var mask = (DrawnMask) row.DataBoundItem;
                ColorRowCell(cell, mask);
            }
        }

        private void ColorRowCell(DataGridViewCell cell, DrawnMask mask)
        {
            cell.Style.BackColor = mask.Color;
            cell.Style.SelectionBackColor = mask.Color;
            cell.Value = mask.Shaded ? "x" : null;
        }

        private void EditDataGridViewMasksCellDoubleClick(object sender, DataGridViewCellEventArgs eventArgs)
        {
            if (eventArgs.RowIndex == -1)
            {
                return;
            }

            var row = dataGridViewMasks.SelectedRows[0];
            var mask = new DrawnMask((DrawnMask) row.DataBoundItem);

            var form = new DrawnMaskEditForm(mask, NameAlreadyExists, DeleteMask, () => LowerMask(row, mask));

            try
            {
                form.ShowDialog();
                dataGridViewMasks.Refresh();
            }
            finally
            {
                form.Dispose();
            }
        }

        /// <summary>
        /// Writes the edited copy back into the mask of the row and shows it.
        /// </summary>
        private void LowerMask(DataGridViewRow row, DrawnMask edited)
        {
            var mask = (DrawnMask) row.DataBoundItem;
            mask.Name = edited.Name;
            mask.Color = edited.Color;
            mask.Shaded = edited.Shaded;
            ColorRowCell(row.Cells["Color"], mask);
            RebindMasks();
            dispatcher.Dispatch(Act.MASK_CHANGED);
        }

        private void DataGridViewMasksSelectionChanged(object sender, EventArgs e)
        {
            if (dataGridViewMasks.SelectedRows.Count == 0)
            {
                return;
            }
            var row = dataGridViewMasks.SelectedRows[0];
            if (row.Index == 0)
            {
                return;
            }
            var mask = (DrawnMask) row.DataBoundItem;
            if (mask == null)
            {
                return;
            }
            painter.CurrentMask = mask;
        }

        private void MaskManagerControlVisibleChanged(object sender, EventArgs e)
        {
            if (!Visible)
            {
                painter.CurrentMask = null;
            }
        }
        
        private void SavebuttonClick(object sender, EventArgs e)
        {
            if (!(saveFileDialog1.ShowDialog() == DialogResult.OK))
            {
                return;
            }

            var custom_masks = masks.Masks.Where(x => x.Name != DrawnMask.FIX_ZERO_MASK).ToList();
            serializer.SerializeAndSave(custom_masks, saveFileDialog1.FileName);
        }

        private void LoadbuttonClick(object sender, EventArgs e)
        {
            if (!(openFileDialog1.ShowDialog() == DialogResult.OK))
            {
                return;
            }

            try
            {
                var masklist = serializer.LoadAndDeserialize(openFileDialog1.FileName);

                foreach (var mask in masklist)
                {
                    if (NameAlreadyExists(mask.Name))
                    {
                        mask.Color = masks.GetNextColor();
                        mask.Name = NextMaskName(mask.Name);
                    }
                        
                    masks.Add(mask);
                }

                RebindMasks();
            }
            catch (Exception ex)
            {
                error.Error(ex);
            }
        }

        private void ToolStripMenuItemFixExposureClick(object sender, EventArgs e)
        {
            var name = DrawnMask.FIX_ZERO_MASK;
            CreateMask(name);
        }
        
        private void CreateMask(string name)
        {
            var lowest_mask = new DrawnMask(_size, 
                                            masks.GetNextColor(), 
                                            name)
                                            {Active = true};

            masks.Add(lowest_mask);
            
            RebindMasks();
            
            dataGridViewMasks.CurrentCell = dataGridViewMasks.Rows[dataGridViewMasks.Rows.Count - 1].Cells[0];
        }

        #region Generated Do Not Edit

        private ColorDialog _editMaskColorDialog;
        private IContainer _components = null;
        private Panel _buttonsPanel;
        private Button buttonCreateNewMask;
        private Splitter _splitter1;
        private Button buttonCloseMaskManager;
        private DataGridView dataGridViewMasks;
        private Button savebutton;
        private Button loadbutton;
        private SaveFileDialog saveFileDialog1;
        private OpenFileDialog openFileDialog1;
        private DataGridViewCheckBoxColumn _shadedCheckBox;
        private DataGridViewTextBoxColumn _nameColumn;
        private DataGridViewTextBoxColumn _colorColumn;
        private DataGridViewTextBoxColumn _lowThreshold;
        private DataGridViewTextBoxColumn _highThreshold;
        private DataGridViewTextBoxColumn _smoothingX;
        private DataGridViewTextBoxColumn _smoothingY;
        private DataGridViewTextBoxColumn _topLeftX;
        private DataGridViewTextBoxColumn _topLeftY;
        private ContextMenuStrip contextMenuStripAdditionalMasks;
        private ToolStripMenuItem toolStripMenuItemFixExposure;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (_components != null))
            {
                _components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._components = new Container();
            this._editMaskColorDialog = new ColorDialog();
            this._buttonsPanel = new Panel();
            this.loadbutton = new Button();
            this.buttonCloseMaskManager = new Button();
            this.savebutton = new Button();
            this.buttonCreateNewMask = new Button();
            this._splitter1 = new Splitter();
            this.dataGridViewMasks = new DataGridView();
            this._shadedCheckBox = new DataGridViewCheckBoxColumn();
            this._nameColumn = new DataGridViewTextBoxColumn();
            this._colorColumn = new DataGridViewTextBoxColumn();
            this._lowThreshold = new DataGridViewTextBoxColumn();
            this._highThreshold = new DataGridViewTextBoxColumn();
            this._smoothingX = new DataGridViewTextBoxColumn();
            this._smoothingY = new DataGridViewTextBoxColumn();
            this._topLeftX = new DataGridViewTextBoxColumn();
            this._topLeftY = new DataGridViewTextBoxColumn();
            this.contextMenuStripAdditionalMasks = new ContextMenuStrip(this._components);
            this.toolStripMenuItemFixExposure = new ToolStripMenuItem();
            this.saveFileDialog1 = new SaveFileDialog();
            this.openFileDialog1 = new OpenFileDialog();
            this._buttonsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewMasks)).BeginInit();
            this.contextMenuStripAdditionalMasks.SuspendLayout();
            this.SuspendLayout();
            // 
            // _buttonsPanel
            // 
            this._buttonsPanel.Controls.Add(this.loadbutton);
            this._buttonsPanel.Controls.Add(this.buttonCloseMaskManager);
            this._buttonsPanel.Controls.Add(this.savebutton);
            this._buttonsPanel.Controls.Add(this.buttonCreateNewMask);
            this._buttonsPanel.Dock = DockStyle.Bottom;
            this._buttonsPanel.Location = new System.Drawing.Point(0, 332);
            this._buttonsPanel.Name = "_buttonsPanel";
            this._buttonsPanel.Size = new System.Drawing.Size(216, 35);
            this._buttonsPanel.TabIndex = 8;
            // 
            // loadbutton
            // 
            this.loadbutton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.loadbutton.Location = new System.Drawing.Point(92, 6);
            this.loadbutton.Name = "loadbutton";
            this.loadbutton.Size = new System.Drawing.Size(42, 23);
            this.loadbutton.TabIndex = 11;
            this.loadbutton.Text = "Load";
            this.loadbutton.UseVisualStyleBackColor = true;
            this.loadbutton.Click += new EventHandler(this.LoadbuttonClick);
            // 
            // buttonCloseMaskManager
            // 
            this.buttonCloseMaskManager.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonCloseMaskManager.Image = global::BrisaVo.Core.Properties.Resources.xbuttonOn;
            this.buttonCloseMaskManager.Location = new System.Drawing.Point(188, 6);
            this.buttonCloseMaskManager.Name = "buttonCloseMaskManager";
            this.buttonCloseMaskManager.Size = new System.Drawing.Size(23, 23);
            this.buttonCloseMaskManager.TabIndex = 10;
            this.buttonCloseMaskManager.UseVisualStyleBackColor = true;
            this.buttonCloseMaskManager.Click += new EventHandler(this.ButtonManageMasksClick);
            // 
            // savebutton
            // 
            this.savebutton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.savebutton.Location = new System.Drawing.Point(140, 6);
            this.savebutton.Name = "savebutton";
            this.savebutton.Size = new System.Drawing.Size(42, 23);
            this.savebutton.TabIndex = 7;
            this.savebutton.Text = "Save";
            this.savebutton.UseVisualStyleBackColor = true;
            this.savebutton.Click += new EventHandler(this.SavebuttonClick);
            // 
            // buttonCreateNewMask
            // 
            this.buttonCreateNewMask.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonCreateNewMask.Location = new System.Drawing.Point(4, 6);
            this.buttonCreateNewMask.Name = "buttonCreateNewMask";
            this.buttonCreateNewMask.Size = new System.Drawing.Size(56, 23);
            this.buttonCreateNewMask.TabIndex = 6;
            this.buttonCreateNewMask.Text = "New";
            this.buttonCreateNewMask.UseVisualStyleBackColor = true;
            this.buttonCreateNewMask.Click += new EventHandler(this.ButtonCreateNewMaskClick);
            // 
            // _splitter1
            // 
            this._splitter1.Cursor = Cursors.HSplit;
            this._splitter1.Dock = DockStyle.Bottom;
            this._splitter1.Location = new System.Drawing.Point(0, 329);
            this._splitter1.Name = "_splitter1";
            this._splitter1.Size = new System.Drawing.Size(216, 3);
            this._splitter1.TabIndex = 9;
            this._splitter1.TabStop = false;
            // 
            // dataGridViewMasks
            // 
            this.dataGridViewMasks.AllowUserToAddRows = false;
            this.dataGridViewMasks.AllowUserToDeleteRows = false;
            this.dataGridViewMasks.AllowUserToResizeRows = false;
            this.dataGridViewMasks.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewMasks.Columns.AddRange(new DataGridViewColumn[] {
            this._shadedCheckBox,
            this._nameColumn,
            this._colorColumn,
            this._lowThreshold,
            this._highThreshold,
            this._smoothingX,
            this._smoothingY,
            this._topLeftX,
            this._topLeftY});
            this.dataGridViewMasks.ContextMenuStrip = this.contextMenuStripAdditionalMasks;
            this.dataGridViewMasks.Dock = DockStyle.Fill;
            this.dataGridViewMasks.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewMasks.MultiSelect = false;
            this.dataGridViewMasks.Name = "dataGridViewMasks";
            this.dataGridViewMasks.ReadOnly = true;
            this.dataGridViewMasks.RowHeadersVisible = false;
            this.dataGridViewMasks.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewMasks.Size = new System.Drawing.Size(216, 329);
            this.dataGridViewMasks.TabIndex = 10;
            this.dataGridViewMasks.CellContentClick += new DataGridViewCellEventHandler(this.DataGridViewMasksCellContentClick);
            this.dataGridViewMasks.CellDoubleClick += new DataGridViewCellEventHandler(this.EditDataGridViewMasksCellDoubleClick);
            this.dataGridViewMasks.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.DataGridViewMasksDataBindingComplete);
            this.dataGridViewMasks.SelectionChanged += new EventHandler(this.DataGridViewMasksSelectionChanged);
            // 
            // _shadedCheckBox
            // 
            this._shadedCheckBox.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this._shadedCheckBox.DataPropertyName = "Shaded";
            this._shadedCheckBox.HeaderText = "";
            this._shadedCheckBox.Name = "Shaded";
            this._shadedCheckBox.ReadOnly = true;
            this._shadedCheckBox.Resizable = DataGridViewTriState.False;
            this._shadedCheckBox.SortMode = DataGridViewColumnSortMode.Automatic;
            this._shadedCheckBox.Width = 20;
            // 
            // _nameColumn
            // 
            this._nameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this._nameColumn.DataPropertyName = "Name";
            this._nameColumn.HeaderText = "Name";
            this._nameColumn.Name = "NameColumn";
            this._nameColumn.ReadOnly = true;
            this._nameColumn.Width = 130;
            // 
            // _colorColumn
            // 
            this._colorColumn.HeaderText = "Color";
            this._colorColumn.Name = "Color";
            this._colorColumn.ReadOnly = true;
            this._colorColumn.Width = 60;
            // 
            // _lowThreshold
            // 
            this._lowThreshold.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this._lowThreshold.DataPropertyName = "Color";
            this._lowThreshold.HeaderText = "Color";
            this._lowThreshold.Name = "Low";
            this._lowThreshold.ReadOnly = true;
            this._lowThreshold.Resizable = DataGridViewTriState.True;
            this._lowThreshold.Visible = false;
            this._lowThreshold.Width = 60;
            // 
            // _highThreshold
            // 
            this._highThreshold.DataPropertyName = "HighThreshold";
            this._highThreshold.HeaderText = "HighThreshold";
            this._highThreshold.Name = "HighThreshold";
            this._highThreshold.ReadOnly = true;
            this._highThreshold.Visible = false;
            // 
            // _smoothingX
            // 
            this._smoothingX.DataPropertyName = "SmoothingX";
            this._smoothingX.HeaderText = "SmoothingX";
            this._smoothingX.Name = "SmoothingX";
            this._smoothingX.ReadOnly = true;
            this._smoothingX.Visible = false;
            // 
            // _smoothingY
            // 
            this._smoothingY.DataPropertyName = "SmoothingY";
            this._smoothingY.HeaderText = "SmoothingY";
            this._smoothingY.Name = "SmoothingY";
            this._smoothingY.ReadOnly = true;
            this._smoothingY.Visible = false;
            // 
            // _topLeftX
            // 
            this._topLeftX.DataPropertyName = "TopLeftX";
            this._topLeftX.HeaderText = "TopLeftX";
            this._topLeftX.Name = "TopLeftX";
            this._topLeftX.ReadOnly = true;
            this._topLeftX.Visible = false;
            // 
            // _topLeftY
            // 
            this._topLeftY.DataPropertyName = "TopLeftY";
            this._topLeftY.HeaderText = "TopLeftY";
            this._topLeftY.Name = "TopLeftY";
            this._topLeftY.ReadOnly = true;
            this._topLeftY.Visible = false;
            // 
            // contextMenuStripAdditionalMasks
            // 
            this.contextMenuStripAdditionalMasks.Items.AddRange(new ToolStripItem[] {
            this.toolStripMenuItemFixExposure});
            this.contextMenuStripAdditionalMasks.Name = "contextMenuStripAdditionalMasks";
            this.contextMenuStripAdditionalMasks.Size = new System.Drawing.Size(181, 48);
            // 
            // toolStripMenuItemFixExposure
            // 
            this.toolStripMenuItemFixExposure.Name = "toolStripMenuItemFixExposure";
            this.toolStripMenuItemFixExposure.Size = new System.Drawing.Size(180, 22);
            this.toolStripMenuItemFixExposure.Text = "Fix exposure";
            this.toolStripMenuItemFixExposure.Click += new EventHandler(this.ToolStripMenuItemFixExposureClick);
            //
            // saveFileDialog1
            // 
            this.saveFileDialog1.Filter = "XML Files (*.xml)|*.xml|All Files (*.*)|*.*";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            this.openFileDialog1.Filter = "XML Files (*.xml)|*.xml|All Files (*.*)|*.*";
            //
            // MaskManagerControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dataGridViewMasks);
            this.Controls.Add(this._splitter1);
            this.Controls.Add(this._buttonsPanel);
            this.Name = "MaskManagerControl";
            this.Size = new System.Drawing.Size(216, 367);
            this.VisibleChanged += new EventHandler(this.MaskManagerControlVisibleChanged);
            this._buttonsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewMasks)).EndInit();
            this.contextMenuStripAdditionalMasks.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
