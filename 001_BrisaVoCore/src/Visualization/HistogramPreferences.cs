/*
 * Holds histogram display settings: bar count, whether bars are drawn for zeros, bar colouring and
 * autoscaling. It saves and restores them through MxSerializationInfo under fixed keys and
 * supplies defaults for keys missing from saved data.
 */
using System.Diagnostics;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Visualization
{
    [SerializationVersion(1)]
    [SerializationGuid("AE29E656-AF04-49c6-A8D1-794C43739D19")]
    public class HistogramPreferences : AbstractSettings
    {
        private int _barsQt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _barsForZeros;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _colorBars;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _autoscaling;

        /// <summary>
        /// Defaults are 10 bars, no zero bars, coloured bars and autoscaling on.
        /// </summary>
        public HistogramPreferences()
        {
            BarForZeros = false;
            BarsQt = 10;
            IsColorBars = true;
            NeedAutoscale = true;
        }

        /// <summary>
        /// Copies only these four properties, and CloneSettings uses it. Base-class state comes
        /// from the base parameterless constructor.
        /// </summary>
        protected HistogramPreferences(HistogramPreferences hdp)
        {
            BarForZeros = hdp.BarForZeros;
            BarsQt = hdp.BarsQt;
            IsColorBars = hdp.IsColorBars;
            NeedAutoscale = hdp.NeedAutoscale;
        }

        /// <summary>
        /// Missing keys fall back to defaults, except NeedAutoscale, which becomes false here
        /// rather than the true set by the parameterless constructor. A stored BarsQt of 0 also
        /// becomes 10.
        /// </summary>
        protected HistogramPreferences(MxSerializationInfo info)
            : base(info)
        {
            BarForZeros = info.ContainsName("BarForZeros") ? info.GetBoolean("BarForZeros") : false;
            BarsQt = info.ContainsName("BarsQt") ? (info.GetInt32("BarsQt") == 0 ? 10 : info.GetInt32("BarsQt")) : 10;
            IsColorBars = info.ContainsName("IsColorBars") ? info.GetBoolean("IsColorBars") : true;
            NeedAutoscale = info.ContainsName("NeedAutoscale") ? info.GetBoolean("NeedAutoscale") : false;
        }

        public int BarsQt
        {
            get { return _barsQt; }
            // A value of 0 is replaced by 10. All other values, negatives included, are kept.
            set
            {
                _barsQt = value;
                if (_barsQt == 0)
                    _barsQt = 10;
            }
        }

        public bool BarForZeros
        {
            get { return _barsForZeros; }
            set { _barsForZeros = value; }
        }

        public bool IsColorBars
        {
            get { return  _colorBars; }
            set { _colorBars = value; }
        }

        public bool NeedAutoscale
        {
            get { return _autoscaling; }
            set { _autoscaling = value; }
        }

        /// <summary>
        /// Key names match those read by the deserializing constructor.
        /// </summary>
        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);
            info.AddValue("BarForZeros", BarForZeros);
            info.AddValue("BarsQt", BarsQt);
            info.AddValue("IsColorBars", IsColorBars);
            info.AddValue("NeedAutoscale", NeedAutoscale);
        }

        public override AbstractSettings CloneSettings()
        {
            AbstractSettings hd = new HistogramPreferences(this);
            return hd;
        }
    }
}
