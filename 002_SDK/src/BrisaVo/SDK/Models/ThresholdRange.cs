/*
 * Defines a pair of double bounds that can be copied, scaled and saved through the
 * MxSerializationInfo scheme, plus a type converter that shows the pair as text in a property
 * grid. Both bounds are saved and restored under the keys "Lower" and "Upper", so the constructor
 * that reads them and GetObjectData must keep using the same key strings. Nothing here checks that
 * Lower is at most Upper.
 */
namespace BrisaVo.SDK.Models
{
    using BrisaVo.SDK.Serialization;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;

    [SerializationGuid("00D1A818-C469-43bc-B1F7-9022C187703C")]
    [SerializationVersion(1)]
    [Description("Expand to see the color palette used options.")]
    [TypeConverter(typeof(ThresholdRangeConverter))]
    public class ThresholdRange : IMxSerializable
    {
        public ThresholdRange(double lower, double upper)
        {
            Lower = lower;

            Upper = upper;
        }

        /// <summary>
        /// Restores a saved range by reading the keys that GetObjectData writes; renaming a key on
        /// one side only breaks loading of existing data.
        /// </summary>
        protected ThresholdRange(MxSerializationInfo info)
        {
            Lower = info.GetDouble("Lower");

            Upper = info.GetDouble("Upper");
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _lower;

        [DisplayName("Lower")]
        [Description("All pressure data that is lower than threshold is treated as zeros")]
        [TypeConverter(typeof(PropertyClassConverterDouble))]
        public double Lower
        {
            get
            {
                return _lower;
            }
            set
            {
                _lower = value;
            }
        }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _upper;

        [TypeConverter(typeof(PropertyClassConverterDouble))]
        [Description("All pressure data that is greater than threshold are treated as zeros")]
        [DisplayName("Upper")]
        public double Upper
        {
            get
            {
                return _upper;
            }
            set
            {
                _upper = value;
            }
        }

        /// <summary>
        /// The copy holds only two doubles, so changing or scaling the copy leaves the original
        /// untouched.
        /// </summary>
        public ThresholdRange GetCopy()
        {
            var copy = new ThresholdRange(this.Lower, this.Upper);
            return copy;
        }

        /// <summary>
        /// Multiplies both bounds in place, e.g. (10, 200) scaled by 0.5 becomes (5, 100); a
        /// negative scale flips the signs, which can leave Lower above Upper.
        /// </summary>
        public void ScaleBy(double scale)
        {
            Lower *= scale;
            Upper *= scale;
        }

        #region ISerializable Members

        public void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("Lower", this.Lower);
            info.AddValue("Upper", this.Upper);
        }

        #endregion
    }

    /// <summary>
    /// Lets a property grid expand a ThresholdRange into its two bounds and show a one-line summary
    /// beside it.
    /// </summary>
    class ThresholdRangeConverter : ExpandableObjectConverter
    {
        public ThresholdRangeConverter()
        { }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(ThresholdRange))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Only a ThresholdRange going to string is handled here; any other pair falls through
            // to ExpandableObjectConverter.
            if (destinationType == typeof(string) && value is ThresholdRange)
            {
                var msmt = (ThresholdRange)value;
                var converter = new PropertyClassConverterDouble();
                // Each bound is formatted by PropertyClassConverterDouble, and the two texts are
                // joined with ", ", giving "lower, upper".
                return (string)converter.ConvertTo(msmt.Lower, typeof(string)) + ", " + (string)converter.ConvertTo(msmt.Upper, typeof(string));
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
