/*
 * Converts pressure readings between units using a fixed table of factors, and maps between the
 * data-unit and pressure-unit enums, which share five units. Convert turns a frame's data unit
 * into a pressure unit, looks up the factor to the target, divides the frame's Scale by that
 * factor and then relabels the frame. RAW data has no pressure counterpart, so every path that
 * starts from a data unit throws for RAW. The class holds no state, so one instance can serve any
 * number of calls.
 */
namespace BrisaVo.SDK.Calibration
{
    using Models;
    using System;

    /// <summary>
    /// Provides functionality for converting data units including different row source
    /// </summary>
    internal class UnitsConverter
    {
        public UnitsConverter()
        {
        }

        /// <summary>
        /// Converts ohms to microseconds
        /// </summary>
        public double OhmToUs(double value)
        {
            // Values within 1e-8 of zero return 0 instead of dividing by a near-zero number, which
            // would give infinity or a huge result. Otherwise the result is 1,000,000 / value:
            // 2000 gives 500, and -4000 gives -250.
            var oRet = Math.Abs(value) < 0.00000001d ? 0.0d : 1000000 / value;
            return oRet;
        }

        /// <summary>
        /// Converts units of data. Throws NotSupportedException if current units is RAW
        /// </summary>
        public void Convert(IDataFrame data, BrisaVoPressureUnits units)
        {
            // The lookup runs first, so a RAW or unmapped unit throws before Scale or Units
            // change, and the frame stays as it was. Example: a frame in atm converted to mmHg
            // gets factor 760, so a Scale of 1.0 becomes about 0.0013158 and Units becomes mmHg.
            var oldMult = GetMultiplier(ToPressureUnits(data.Units), units);
            data.Scale /= oldMult;
            data.Units = ToDataUnits(units);
        }

        /// <summary>
        /// Converts BrisaVoDataUnits unit to BrisaVoPressureUnits
        /// </summary>
        /// <exception cref="NotSupportedException">BrisaVoDataUnits.RAW</exception>
        public BrisaVoPressureUnits ToPressureUnits(BrisaVoDataUnits units)
        {
            // RAW throws NotSupportedException, while any other unlisted value throws
            // EldedexException, so a caller that catches one type will not catch the other.
            switch (units)
            {
                case BrisaVoDataUnits.atm:
                    return BrisaVoPressureUnits.atm;
                case BrisaVoDataUnits.kPa:
                    return BrisaVoPressureUnits.kPa;
                case BrisaVoDataUnits.mmH2O:
                    return BrisaVoPressureUnits.mmH2O;
                case BrisaVoDataUnits.mmHg:
                    return BrisaVoPressureUnits.mmHg;
                case BrisaVoDataUnits.PSI:
                    return BrisaVoPressureUnits.PSI;
                case BrisaVoDataUnits.RAW:
                    throw new NotSupportedException();
                default:
                    throw new Exceptions.EldedexException($"LorvitroDataUnits.{units} can't be converted to LorvitroPressureUnits");
            }
        }

        /// <summary>
        /// Converts BrisaVoPressureUnits unit to BrisaVoDataUnits
        /// </summary>
        public BrisaVoDataUnits ToDataUnits(BrisaVoPressureUnits units)
        {
            // Only the five pressure units are mapped, and any other value throws.
            switch (units)
            {
                case BrisaVoPressureUnits.atm:
                    return BrisaVoDataUnits.atm;
                case BrisaVoPressureUnits.kPa:
                    return BrisaVoDataUnits.kPa;
                case BrisaVoPressureUnits.mmH2O:
                    return BrisaVoDataUnits.mmH2O;
                case BrisaVoPressureUnits.mmHg:
                    return BrisaVoDataUnits.mmHg;
                case BrisaVoPressureUnits.PSI:
                    return BrisaVoDataUnits.PSI;
                default:
                    throw new Exceptions.EldedexException($"LorvitroDataUnits.{units} can't be converted to LorvitroPressureUnits");
            }
        }

        /// <summary>
        /// Determines factor of convertion between BrisaVoDataUnits and BrisaVoPressureUnits units
        /// </summary>
        public double GetMultiplier(BrisaVoDataUnits source, BrisaVoPressureUnits target)
        {
            // Goes through ToPressureUnits, so a RAW source throws NotSupportedException here
            // instead of yielding a factor.
            var oRet = GetMultiplier(ToPressureUnits(source), target);
            return oRet;
        }

        /// <summary>
        /// Determines factor of convertion between BrisaVoPressureUnits types
        /// </summary>
        public double GetMultiplier(BrisaVoPressureUnits source,
            BrisaVoPressureUnits target)
        {
            // A pair with the same unit returns 1 before the table is read.
            if (source == target)
            {
                return 1;
            }

            // Stays 1 for any source and target pair not listed below, so an unmapped pair leaves
            // values unscaled rather than throwing.
            double multiplier = 1;
            // The outer switch picks the source unit and the inner switch picks the target; each
            // factor is the number of target units in one source unit, for example 760 for atm to
            // mmHg. The two directions of a pair are separate constants, so their product is near
            // 1 but not exactly 1: 51.71 × 0.01934 ≈ 1.00007.
            switch (source)
            {
                case BrisaVoPressureUnits.PSI:
                    switch (target)
                    {
                        case BrisaVoPressureUnits.mmHg:
                            multiplier = 51.71;
                            break;
                        case BrisaVoPressureUnits.mmH2O:
                            multiplier = 703.07;
                            break;
                        case BrisaVoPressureUnits.kPa:
                            multiplier = 6.8927;
                            break;
                        case BrisaVoPressureUnits.atm:
                            multiplier = 0.068046;
                            break;
                    }

                    break;
                case BrisaVoPressureUnits.mmHg:
                    switch (target)
                    {
                        case BrisaVoPressureUnits.PSI:
                            multiplier = 0.01934;
                            break;
                        case BrisaVoPressureUnits.mmH2O:
                            multiplier = 13.595;
                            break;
                        case BrisaVoPressureUnits.kPa:
                            multiplier = 0.13328;
                            break;
                        case BrisaVoPressureUnits.atm:
                            multiplier = 0.0013158;
                            break;
                    }

                    break;
                case BrisaVoPressureUnits.mmH2O:
                    switch (target)
                    {
                        case BrisaVoPressureUnits.PSI:
                            multiplier = 0.001422;
                            break;
                        case BrisaVoPressureUnits.mmHg:
                            multiplier = 0.07356;
                            break;
                        case BrisaVoPressureUnits.kPa:
                            multiplier = 0.009807;
                            break;
                        case BrisaVoPressureUnits.atm:
                            multiplier = 0.00009678;
                            break;
                    }

                    break;
                case BrisaVoPressureUnits.kPa:
                    switch (target)
                    {
                        case BrisaVoPressureUnits.PSI:
                            multiplier = 0.14508;
                            break;
                        case BrisaVoPressureUnits.mmHg:
                            multiplier = 7.5028;
                            break;
                        case BrisaVoPressureUnits.mmH2O:
                            multiplier = 101.972;
                            break;
                        case BrisaVoPressureUnits.atm:
                            multiplier = 0.009869;
                            break;
                    }

                    break;
                case BrisaVoPressureUnits.atm:
                    switch (target)
                    {
                        case BrisaVoPressureUnits.PSI:
                            multiplier = 14.696;
                            break;
                        case BrisaVoPressureUnits.mmHg:
                            multiplier = 760;
                            break;
                        case BrisaVoPressureUnits.mmH2O:
                            multiplier = 10332.275;
                            break;
                        case BrisaVoPressureUnits.kPa:
                            multiplier = 101.295;
                            break;
                    }

                    break;
            }

            return multiplier;
        }
    }
}
