using BrisaVo.Core.Painters.Charts.QaProfiles;
using BrisaVo.Core.Visualization;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.Core.Models.Preferences
{
    /// <summary>
    /// Chart settings: the chart type, the visible period and its zoom step, the fixed Y bounds and
    /// the QA profile of the weight chart.
    /// </summary>
    [SerializationVersion(1)]
    [SerializationGuid("6A0C7D52-2F4B-4C1E-9D7A-5E3B8F1C2A64")]
    public class ChartPreferences : AbstractSettings
    {
        public ChartPreferences()
        {
            ChartType = ChartTypes.AveragePressure;
            PeriodSec = DefaultPeriodSec;
            ZoomCoef = 2.0;
            UseFixedMin = false;
            UseFixedMax = false;
            FixedMin = 0;
            FixedMax = 0;
        }

        protected ChartPreferences(ChartPreferences e)
        {
            ChartType = e.ChartType;
            PeriodSec = e.PeriodSec;
            ZoomCoef = e.ZoomCoef;
            UseFixedMin = e.UseFixedMin;
            UseFixedMax = e.UseFixedMax;
            FixedMin = e.FixedMin;
            FixedMax = e.FixedMax;
            QaProfile = e.QaProfile;
        }

        /// <summary>
        /// ChartType is stored as int (the serializer takes no enums), so the order of ChartTypes
        /// must not change.
        /// </summary>
        protected ChartPreferences(MxSerializationInfo info)
            : base(info)
        {
            ChartType = (ChartTypes)info.Get("ChartType", (int)ChartTypes.AveragePressure);
            PeriodSec = info.Get("PeriodSec", DefaultPeriodSec);
            ZoomCoef = info.Get("ZoomCoef", 2.0);
            UseFixedMin = info.Get("UseFixedMin", false);
            UseFixedMax = info.Get("UseFixedMax", false);
            FixedMin = info.Get("FixedMin", 0.0);
            FixedMax = info.Get("FixedMax", 0.0);
            QaProfile = info.Get<ChartQaProfile>("QaProfile", null);
        }

        public ChartTypes ChartType { get; set; }

        /// <summary>
        /// Seconds shown on the time axis.
        /// </summary>
        public int PeriodSec { get; set; }

        /// <summary>
        /// Period the "default period" command goes back to.
        /// </summary>
        public int DefaultPeriodSec
        {
            get { return 10; }
        }

        /// <summary>
        /// Factor by which one zoom step divides or multiplies the period.
        /// </summary>
        public double ZoomCoef { get; set; }

        public bool UseFixedMin { get; set; }

        public bool UseFixedMax { get; set; }

        public double FixedMin { get; set; }

        public double FixedMax { get; set; }

        public ChartQaProfile QaProfile { get; set; }

        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);
            info.AddValue("ChartType", (int)ChartType);
            info.AddValue("PeriodSec", PeriodSec);
            info.AddValue("ZoomCoef", ZoomCoef);
            info.AddValue("UseFixedMin", UseFixedMin);
            info.AddValue("UseFixedMax", UseFixedMax);
            info.AddValue("FixedMin", FixedMin);
            info.AddValue("FixedMax", FixedMax);
            info.AddValue("QaProfile", QaProfile);
        }

        public override AbstractSettings CloneSettings()
        {
            AbstractSettings result = new ChartPreferences(this);
            return result;
        }
    }
}
