/*
 * Maps a requested chart type to the drawer object that renders it on one shared ZedGraph pane.
 * The drawer is built from the session's formula pack and the settings captured at construction. A
 * calibration session gets the calibration average drawer whatever type is asked for. Otherwise
 * the type, and for total load also the data units, choose the drawer, and a type that no branch
 * matches throws an exception.
 */
using BrisaVo.Core.Painters.Charts.Average;
using BrisaVo.Core.Sessions;
using BrisaVo.SDK.Devices;
using ZedGraph;
using BrisaVo.Core.Visualization;

namespace BrisaVo.Core.Painters.Charts
{
    public class ChartDrawerFactory
    {
        private readonly GraphPane _pane;
        private readonly Formula.IFormulaPack _formulaPack;
        private readonly SettingsPack _settingsPack;
        private readonly DeviceSettings _deviceSettings;
        private readonly bool _isCalibrationSession;
        private readonly ISession _session;

        public ChartDrawerFactory(GraphPane pane, SettingsPack settingsPack, DeviceSettings deviceSettings,
            ISession session)
        {
            _session = session;
            // This is evaluated once here. Because Create tests it before looking at the type,
            // every drawer this factory makes for a calibration session is an
            // AverageCalibrationChartDrawer.
            _isCalibrationSession = session.Data is CalibrationSessionData;
            _pane = pane;
            _formulaPack = session.FormulaPack;
            _settingsPack = settingsPack;
            _deviceSettings = deviceSettings;
        }

        public IChartDrawer Create(ChartTypes type)
        {
            var units = _formulaPack.DataUnits;

            if (_isCalibrationSession)
                return new AverageCalibrationChartDrawer(_formulaPack, _pane);

            // The average load chart and the heatmap share the same drawer class, which also
            // receives the settings pack.
            if (type == ChartTypes.AverageFp || type == ChartTypes.Heatmap)
                return new AverageChartDrawer(_formulaPack, _pane, _settingsPack);

            if (type == ChartTypes.DispersionIndex)
                return new DispersionIndexChartDrawer(_formulaPack, _pane);

            if (type == ChartTypes.TotalFp)
            {
                // Total load has two drawers. Footpression units get the weight drawer configured
                // with the QA profile from the chart preferences, and any other units get the
                // total pressure drawer.
                if (units == SDK.Models.BrisaVoDataUnits.Footpression)
                    return new WeightChartDrawer(_settingsPack.ChartPrefs.QaProfile, _formulaPack, _pane);

                return new TotalPressureChartDrawer(_formulaPack, _pane);
            }

            if (type == ChartTypes.Cog)
                return new CogChartDrawer(_settingsPack.PlayerSettings, _deviceSettings, _formulaPack, _pane);

            if (type == ChartTypes.Footprint)
                return new FootPrintChartDrawer(_pane, _session);

            if (type == ChartTypes.SteadyFrames)
                return new SteadyFramesChartDrawer(_pane, _session);

            // Reached by any type not matched above. The message says the chart type is invalid
            // and includes the type's name.
            throw new SDK.Exceptions.EldedexException($"Неверный тип графика: {type}");
        }
    }
}
