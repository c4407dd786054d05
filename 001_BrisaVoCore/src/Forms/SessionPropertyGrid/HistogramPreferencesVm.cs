/*
 * Exposes the four HistogramPreferences settings for property-grid editing. The constructor copies
 * them in, and FillModel casts the model and writes them back. The only adjustment is that a bar
 * count of 0 is replaced by 10.
 */
namespace BrisaVo.Core.Forms.SessionPropertyGrid
{
    using System;
    using System.ComponentModel;

    using BrisaVo.Core.Visualization;

    class HistogramPreferencesVm : BasePropertyGridVm
    {
        public HistogramPreferencesVm(HistogramPreferences model)
        {
            this.NeedAutoscale = model.NeedAutoscale;
            this.IsColorBars = model.IsColorBars;
            this.BarForZeros = model.BarForZeros;
            this.BarsQt = model.BarsQt;
        }

        public static Type ModelType => typeof (HistogramPreferences);

        public override string GetName => "Histogram Settings";

        [DefaultValue(10)]
        [Category("Appearance")]
        [DisplayName("Number of Bars")]
        [Description("Number of Bars in the Histogram.")]
        public int BarsQt
        {
            get { return this.barsQt; }
            set
            {
                // Only exactly 0 is replaced; negative counts are kept, so -3 stays -3. The
                // constructor goes through this setter too, so a model holding 0 comes back from
                // FillModel as 10.
                this.barsQt = value;
                if (this.barsQt == 0)
                {
                    this.barsQt = 10;
                }
            }
        }

        [DefaultValue(false)]
        [TypeConverter(typeof (PropertyClassConverter))]
        [Description("Draw bar for zero values.")]
        [DisplayName("Bar for Zeros")]
        [Category("Appearance")]
        public bool BarForZeros { get; set; }

        [Category("Appearance")]
        [TypeConverter(typeof (PropertyClassConverter))]
        [DisplayName("Display Color Bars")]
        [Description("Switch from histogram to color bars.")]
        public bool IsColorBars { get; set; }

        [DisplayName("Autoscale")]
        [DefaultValue(true)]
        [Description("Autoscale Y axes value.")]
        [Category("Appearance")]
        public bool NeedAutoscale { get; set; }

        /// <summary>
        /// The cast throws InvalidCastException for any other model type. No base fill step runs,
        /// unlike the 3D preferences view model.
        /// </summary>
        public override void FillModel(object model)
            => this.FillHistogramModel((HistogramPreferences) model);

        private void FillHistogramModel(HistogramPreferences model)
        {
            model.NeedAutoscale = this.NeedAutoscale;
            model.IsColorBars = this.IsColorBars;
            model.BarForZeros = this.BarForZeros;
            model.BarsQt = this.BarsQt;
        }

        private int barsQt;
    }
}
