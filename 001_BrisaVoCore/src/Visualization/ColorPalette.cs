/*
 * Base for palettes that turn a pressure value into an ARGB color; subclasses supply getArgbColor,
 * getCopy and init. setRange validates a min/max range, stores it along with scaled integer
 * copies, and calls init so the subclass can rebuild for the new range. The MinValue and MaxValue
 * setters and the serialization constructor all go through setRange. GetObjectData writes the two
 * bounds under the keys that constructor reads.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Tools;

namespace BrisaVo.Core.Visualization
{
    [SerializationGuid("F7B76FB9-7327-4f70-B6D9-9927E6BBA041")]
    [SerializationVersion(1)]
    [TypeConverter(typeof(ColorPaletteConverter))]
    [Description("Expand to see the color palette used options.")]
    public abstract class ColorPalette : IMxSerializable
    {
        public abstract int getArgbColor(double pressure);
        public abstract ColorPalette getCopy();

        /// <summary>
        /// Eleven ARGB colors running from white through blues and greens to yellow, orange and
        /// red, open to subclasses as their color steps.
        /// </summary>
        public int[] colors = new[]
			{
				Color.White.ToArgb(),
				Color.White.ToArgb(),
				Color.FromArgb(132, 195, 255).ToArgb(),
				Color.FromArgb(0, 130, 255).ToArgb(),
				Color.FromArgb(0, 162, 132).ToArgb(),
				Color.FromArgb(0, 195, 0).ToArgb(),
				Color.FromArgb(132, 227, 0).ToArgb(),
				Color.Yellow.ToArgb(),
				Color.FromArgb(255, 195, 0).ToArgb(),
				Color.FromArgb(255, 130, 0).ToArgb(),
				Color.Red.ToArgb()
			};

        protected int _sMinValue = 0;
        protected double minValue = 0;
        protected int _sMaxValue = 100;
        protected double maxValue = 100;

        /// <summary>
        /// Stays 0 until setRange runs, because the parameterless constructor never calls it.
        /// </summary>
        protected ushort scale;

        public ColorPalette()
        {

        }

        protected ColorPalette(MxSerializationInfo e)
        {
            // setRange calls the abstract init here, before any derived constructor body runs, so
            // a subclass's init must not rely on fields its own constructor sets.
            setRange(e.GetDouble(Res.MdLegendManagerMin), e.GetDouble(Res.MdLegendManagerMax));
        }

        [Description("Minimal value of the pressure to color")]
        [TypeConverter(typeof(PropertyClassConverterDouble))]
        [DisplayName("Min Value")]
        public virtual double MinValue
        {
            get
            {
                var val = minValue;
                return val;
            }
            set
            {
                // Values below 0, or not below MaxValue, are ignored without error.
                if (value >= 0 & value < MaxValue)
                {
                    minValue = value;
                    setRange(minValue, maxValue);
                }
            }
        }

        [Description("Maximal value of the pressure to color")]
        [TypeConverter(typeof(PropertyClassConverterDouble))]
        [DisplayName("Max Value")]
        public virtual double MaxValue
        {
            get
            {
                var val = maxValue;
                return val;
            }
            set
            {
                // Values not above MinValue are ignored, NaN included; +∞ passes this check and
                // then makes setRange throw ArgumentException.
                if (value > this.MinValue)
                {
                    maxValue = value;
                    setRange(minValue, maxValue);
                }
            }
        }

        public void setRange(double minValWrk, double maxValWrk)
        {
            if (double.IsNaN(minValWrk) ||
                double.IsInfinity(minValWrk) ||
                double.IsNaN(maxValWrk) ||
                double.IsInfinity(maxValWrk) ||
                minValWrk < 0 || minValWrk >= maxValWrk)
                throw new ArgumentException(Res.MdIncorrectArgumentsInMethodToSetRangeInPalette);

            // Validation runs on the inputs before this clamp, so a max of 250000 is accepted and
            // stored as 100000.
            const double maxLimit = 100000;
            if (maxValWrk > maxLimit)
            {
                maxValWrk = maxLimit;
            }

            minValue = minValWrk;
            maxValue = maxValWrk;

            // Ranges up to 100 are stored in hundredths so small bounds keep two decimals. For
            // example, (0.5, 2) gives scale 100, _sMinValue 50 and _sMaxValue 200, while (10, 500)
            // gives scale 1, _sMinValue 10 and _sMaxValue 500.
            scale = (ushort)(maxValWrk > 100 ? 1 : 100);
            _sMaxValue = (int)((maxValWrk) * scale);
            _sMinValue = maxValWrk > 100 ? (ushort)(minValWrk) : (ushort)(minValWrk * 100);
            init();
        }

        protected abstract void init();

        public virtual Color getAuxiliaryColor()
        {
            var color = Color.Brown;
            return color;
        }

        public virtual void GetObjectData(MxSerializationInfo e)
        {
            e.AddValue(Res.MdLegendManagerMin, MinValue);
            e.AddValue(Res.MdLegendManagerMax, MaxValue);
        }
    }
}
