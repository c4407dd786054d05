using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration
{
    // converts from ohm to US
    // let this class be internal to encapsulate the conversion (no dependency from outer)
    internal class LineAdjustmentMeasureConverter
    {
        // helper class
        private readonly UnitsConverter unitsConverter;

        // constructor
        public LineAdjustmentMeasureConverter()
        {
            // One instance is created per converter and reused for every measure's nominal target
            // and nominal loads, the values that go through the ohm conversion.
            unitsConverter = new UnitsConverter();
        }

        // the actual conversion
        public LineAdjustmentMeasureSet ConvertToUs(LineAdjustmentMeasureSetInOhm setInOhm, IRawToUsConverter rawToUsConverter)
        {
            // convert
            LineAdjustmentMeasureSet convertedSet = new LineAdjustmentMeasureSet()
            {
                GainDelays = setInOhm.GainDelays.ToDictionary(it=>it.Key, it=>ConvertToUs(it.Value, rawToUsConverter, it.Key))
            };

            // return
            return convertedSet;
        }

        // converts all measures in a given list
        private List<LineAdjustmentMeasure> ConvertToUs(IEnumerable<LineAdjustmentMeasureInOhm> measureInOhm, IRawToUsConverter rawToUsConverter, GainDelay gainDelay)
        {
            // convert
            List<LineAdjustmentMeasure> convertedList =  measureInOhm.Select(it=>ConvertToUs(it, rawToUsConverter, gainDelay)).ToList();

            // return
            return convertedList;
        }
        
        // convert a single measurement
        private LineAdjustmentMeasure ConvertToUs(LineAdjustmentMeasureInOhm measureInOhm, IRawToUsConverter rawToUsConverter, GainDelay gainDelay)
        {
            // convert
            LineAdjustmentMeasure measure = new LineAdjustmentMeasure(unitsConverter.OhmToUs(measureInOhm.NominalTargetInOhm))
            {
                NominalLoads = measureInOhm.NominalLoadsInOhm.Select(it=>unitsConverter.OhmToUs(it)).ToList(),
                RealTargets = measureInOhm.RealTargetsInRaw.Select(it=>ConvertToUs(it, rawToUsConverter, gainDelay)).ToList(),
                RealLoads = measureInOhm.RealLoadsInRaw.Select(it=>ConvertToUs(it, rawToUsConverter, gainDelay)).ToList()
            };

            // return
            return measure;
        }

        // a special conversion from raw to US
        private double ConvertToUs(double rawValue, IRawToUsConverter rawToUsConverter, GainDelay gainDelay)
        {
            // Convert.ToUInt16 rounds to the nearest whole number, ties to even (2.5 gives 2, 3.5
            // gives 4), and throws OverflowException below 0 or above 65535, so one out-of-range
            // value aborts the whole set. The gain and delay passed is the key of the group the
            // value came from.
            double usValue = rawToUsConverter.ConvertRawToUs(Convert.ToUInt16(rawValue), gainDelay, inch: true);
            return usValue;
        }
    }
}
