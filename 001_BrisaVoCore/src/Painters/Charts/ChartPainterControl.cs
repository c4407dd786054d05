/*
 * A user control with a chart-type drop-down placed above a ZedGraph control. The drop-down lists
 * the display names from a type-to-name map, which gains extra types in dev mode. When the user
 * picks an entry, the type is stored in the chart config and ChartTypeChanged is raised. Both Init
 * overloads select a type in the drop-down without raising that event, then show the control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BrisaVo.Core.Configs;
using ZedGraph;
using BrisaVo.Core.State;
using BrisaVo.Core.Visualization;

namespace BrisaVo.Core.Painters.Charts
{
    internal class ChartPainterControl : UserControl
    {
        private readonly IDispatcher _dispatcher;
        /// <summary>
        /// Display names are matched back to their types by text in GetCurrentFromCb, so they must
        /// stay unique. The first entry is both the initial selection and the fallback for unknown
        /// types.
        /// </summary>
        private readonly Dictionary<ChartTypes, string> _types = new Dictionary<ChartTypes, string>
        {
            { ChartTypes.AverageFp, "Нагрузка на исследуемую область" },
            { ChartTypes.Cog, "Центр тяжести" }
        };
        private ChartTypes _currentType;

        private IContainer components = null;
        private Panel panelTop;
        public ZedGraphControl ZedGraphControl;
        public ComboBox cbType;

        public ChartPainterControl() : this(Di.Get<IDispatcher>())
        {
        }

        public ChartPainterControl(IDispatcher dispatcher)
        {
            _dispatcher = dispatcher;

            InitializeComponent();

            if (EldedexConfig.App.DevMode)
            {
                _types.Add(ChartTypes.TotalFp, "Нагрузка по всей стопе");
                _types.Add(ChartTypes.DispersionIndex, "Стабильность нагрузки");
                _types.Add(ChartTypes.Footprint, "Отпечаток стопы");
                _types.Add(ChartTypes.SteadyFrames, "Стабильные кадры");
            }

            cbType.Items.AddRange(_types.Values.ToArray());
            // This runs before the handler is attached, so the initial selection neither writes
            // config nor raises the event.
            cbType.SelectedItem =  _types.First().Value;
            cbType.SelectedIndexChanged += cbType_SelectedIndexChanged;

            // Only remembered here; the parameterless Init applies it to the drop-down later.
            _currentType = EldedexConfig.Chart.ChartType;

        }

        public event EventHandler ChartTypeChanged;

        public void Init()
        {
            Init(_currentType);

            Show();
        }

        /// <summary>
        /// The older chart painter selects the chart type stored in its settings.
        /// </summary>
        public void Init(SettingsPack settings)
        {
            Init(settings.ChartPrefs.ChartType);

            Show();
        }

        private void cbType_SelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            _currentType = GetCurrentFromCb();
            EldedexConfig.Chart.ChartType = _currentType;
            ChartTypeChanged(this, null);
        }

        private ChartTypes GetCurrentFromCb()
        {
            // First throws if the selected text matches no display name.
            var v = _types.First(i => i.Value == cbType.SelectedItem.ToString());

            return v.Key;
        }

        private void Init(ChartTypes type)
        {
            var current = GetCurrentFromCb();

            if (current == type)
                return;

            // A saved type missing from the map, for example a dev-mode type when dev mode is off,
            // falls back to the first listed type.
            if (!_types.ContainsKey(type))
                type = _types.First().Key;

            // The handler is detached while SelectedItem is set in code, so this selection neither
            // overwrites the config nor raises ChartTypeChanged.
            cbType.SelectedIndexChanged -= cbType_SelectedIndexChanged;
            cbType.SelectedItem = _types[type];
            cbType.SelectedIndexChanged += cbType_SelectedIndexChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            cbType = new ComboBox();
            panelTop = new Panel();
            ZedGraphControl = new ZedGraphControl();
            panelTop.SuspendLayout();
            SuspendLayout();

            cbType.DropDownStyle = ComboBoxStyle.DropDownList;
            cbType.FormattingEnabled = true;
            cbType.Location = new Point(3, 4);
            cbType.Margin = new Padding(4, 4, 4, 4);
            cbType.Name = "cbType";
            cbType.Size = new Size(364, 24);
            cbType.TabIndex = 0;

            panelTop.Controls.Add(cbType);
            panelTop.Dock = DockStyle.Top;
            panelTop.Location = new Point(0, 0);
            panelTop.Margin = new Padding(4, 4, 4, 4);
            panelTop.Name = "panelTop";
            panelTop.Size = new Size(708, 31);
            panelTop.TabIndex = 1;

            ZedGraphControl.Dock = DockStyle.Fill;
            ZedGraphControl.Location = new Point(0, 31);
            ZedGraphControl.Margin = new Padding(5, 5, 5, 5);
            ZedGraphControl.Name = "ZedGraphControl";
            ZedGraphControl.ScrollGrace = 0D;
            ZedGraphControl.ScrollMaxX = 0D;
            ZedGraphControl.ScrollMaxY = 0D;
            ZedGraphControl.ScrollMaxY2 = 0D;
            ZedGraphControl.ScrollMinX = 0D;
            ZedGraphControl.ScrollMinY = 0D;
            ZedGraphControl.ScrollMinY2 = 0D;
            ZedGraphControl.Size = new Size(708, 481);
            ZedGraphControl.TabIndex = 2;
            ZedGraphControl.UseExtendedPrintDialog = true;

            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(ZedGraphControl);
            Controls.Add(panelTop);
            Margin = new Padding(4, 4, 4, 4);
            Name = "ChartPainterControl";
            Size = new Size(708, 512);
            panelTop.ResumeLayout(false);
            ResumeLayout(false);
        }

    }
}
