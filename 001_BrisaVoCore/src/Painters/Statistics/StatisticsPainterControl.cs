/*
 * Wraps a single grid that fills the control, centres cell text and hides row headers and the
 * new-row line. Each update rebinds the grid to a new DataTable through a fresh BindingSource,
 * which would reset horizontal scrolling. UpdateControls therefore saves the first visible column
 * index before rebinding and restores it afterwards.
 */
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using BrisaVo.Core.SessionPlayers;

namespace BrisaVo.Core.Painters.Statistics
{
    class StatisticsPainterControl : UserControl
    {
        private DataGridView dataGridView;

        private IContainer components = null;

        public StatisticsPainterControl()
        {
            InitializeComponent();
            dataGridView.Dock = DockStyle.Fill;
            dataGridView.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridView.AllowUserToAddRows = false;
            dataGridView.RowHeadersVisible = false;
        }

        public void UpdateControls(ISessionPlayer player, DataTable table)
        {
            int firstColumn = dataGridView.FirstDisplayedScrollingColumnIndex;
            BindingSource bindingSource = new BindingSource() {DataSource = table};
            dataGridView.DataSource = bindingSource;
            // The grid reports -1 when no column is displayed, as before the first binding, and in
            // that case nothing is restored.
            bool hasFirstColumn = !(firstColumn == -1);
            if (hasFirstColumn)
            {
                dataGridView.FirstDisplayedScrollingColumnIndex = firstColumn;
            }
        }

        protected override void Dispose(bool disposing)
        {
            bool disposeComponents = disposing && components != null;
            if (disposeComponents)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            dataGridView = new DataGridView();
            ((ISupportInitialize)dataGridView).BeginInit();
            this.SuspendLayout();
            dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.ColumnHeader;
            dataGridView.BackgroundColor = SystemColors.Control;
            dataGridView.BorderStyle = BorderStyle.None;
            dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView.Location = new Point(1, 1);
            dataGridView.Margin = new Padding(1);
            dataGridView.Name = global::f.fv(1192173012);
            dataGridView.Size = new Size(870, 206);
            dataGridView.TabIndex = 0;
            this.BackColor = SystemColors.Control;
            this.Controls.Add((Control)dataGridView);
            this.ForeColor = SystemColors.ControlText;
            this.Name = global::f.fv(1192173033);
            this.Size = new Size(952, 210);
            ((ISupportInitialize)dataGridView).EndInit();
            this.ResumeLayout(false);
        }
    }
}
