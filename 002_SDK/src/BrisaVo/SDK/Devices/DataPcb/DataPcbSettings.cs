/*
 * Parses a device's text response into an immutable set of acquisition settings. The constructor
 * reads each numeric parameter through ReadParameter, which fails with an
 * UnexpectedDeviceResponseException when a parameter is required and absent. It then decides
 * IsDiscreteSignalPresent from which of two marker parameters appears. Equality covers the six
 * private fields, and the hash code is built from four of them.
 */
using System;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Tools;


namespace BrisaVo.SDK.Devices.DataPcb
{
    class DataPcbSettings : IEquatable<DataPcbSettings>
    {
        readonly int _framesPerRequest;
        readonly int _gain;
        readonly int _delay;
        readonly int _latency;
        readonly Mmode _mMode;
        readonly bool _frameEndMark;
        public readonly bool IsDiscreteSignalPresent;

        /// <summary>
        /// Frame count, period, gain and mode are required, so a missing one throws; latency and
        /// the continuation flag fall back to 0 when absent.
        /// </summary>
        public DataPcbSettings(string response)
        {
            {
                _framesPerRequest = ReadParameter(response, Strings.Str_3_Numberofframesforprogram, false, null);
                _delay = ReadParameter(response, Strings.Str1_11_Period1, true, null);
                _latency = ReadParameter(response, Strings.Str1_7_DelayTime, true, 0);
                _gain = ReadParameter(response, Strings.Str_2_Numberofsignalaccumulations, false, null);
                _mMode = (Mmode)ReadParameter(response, Strings.Strings_measuring_mode, false, null);
                // Only the exact value 1 sets the flag; 0, 2 or any other number leaves it false.
                _frameEndMark = ReadParameter(response, Strings.Numberofcontinuation, false, 0) == 1;
            }
            {
                // The first marker is checked first, so if a response carries both markers it
                // yields false.
                bool doesCloneContainsStringABCD = DeviceParameterParser.DoesParameterExist(response, Strings.Time2_1_Numberofsetsofsignalsduringaccumulation);
                if (doesCloneContainsStringABCD)
                {
                    IsDiscreteSignalPresent = false;
                    return;
                }
                bool doesCloneContainsStringEFGH = DeviceParameterParser.DoesParameterExist(response, Strings.Simpleboxcar);
                if (doesCloneContainsStringEFGH)
                {
                    IsDiscreteSignalPresent = true;
                    return;
                }
                // A response with neither marker is rejected instead of picking a default.
                throw CreateException(response, Strings.Time2_1_Numberofsetsofsignalsduringaccumul);
            }
        }

        Exception CreateException(string response, string parameterName)
        {
            Exception exception = new UnexpectedDeviceResponseException(Strings.Str1_28_ParameterAfterPattern1 + Environment.NewLine + response + Environment.NewLine + Strings.Str1_29_Parameter1 + parameterName);
            return exception;
        }

        /// <summary>
        /// A null defaultValue marks the parameter as required. Int32.Parse throws FormatException
        /// for text that is not an integer, including text left behind once Strings.mk is removed.
        /// </summary>
        private int ReadParameter(string response, string parameterName, bool removeCyrillicLetter, int? defaultValue)
        {
            string paramValue = DeviceParameterParser.GetParamValue(response, parameterName, Strings.truuuuue);
            if (paramValue == null)
            {
                if (defaultValue == null)
                {
                    throw CreateException(response, parameterName);
                }
                return defaultValue.Value;
            }
            if (removeCyrillicLetter)
            {
                paramValue = paramValue.Replace(Strings.mk, String.Empty);
            }
            int value = Int32.Parse(paramValue);
            return value;
        }

        public int FramesPerRequest
        {
            get { return _framesPerRequest; }
        }

        public int Gain
        {
            get { return _gain; }
        }

        public int Delay
        {
            get { return _delay; }
        }

        public int Latency
        {
            get { return _latency; }
        }

        public Mmode MMode
        {
            get { return _mMode; }
        }

        public bool FrameEndMark
        {
            get { return _frameEndMark; }
        }

        /// <summary>
        /// Null or empty input returns null rather than throwing; any other text still goes through
        /// the constructor and can throw.
        /// </summary>
        public static DataPcbSettings Parse(string response)
        {
            var instance = String.IsNullOrEmpty(response) ? null : new DataPcbSettings(response);
            return instance;
        }

        public bool Equals(DataPcbSettings other)
        {
            // IsDiscreteSignalPresent takes no part in this comparison.
            bool result = other != null && _framesPerRequest == other._framesPerRequest && _delay == other._delay && _latency == other._latency && _gain == other._gain && _frameEndMark == other._frameEndMark && _mMode == other._mMode;
            return result;
        }

        public override bool Equals(object obj)
        {
            bool result = Equals(obj as DataPcbSettings);
            return result;
        }

        public override int GetHashCode()
        {
            // Shifted values overlap through OR. For example, delay 1, latency 1, gain 1 and mode
            // 0 give 64|16|4 = 84. Objects that are equal still hash alike, since every input here
            // is compared in Equals.
            int hashCode = _delay << 6 | _latency << 4 | _gain << 2 | (int)_mMode;
            return hashCode;
        }
    }
}
