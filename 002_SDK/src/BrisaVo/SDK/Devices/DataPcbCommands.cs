/*
 * Builds device command strings by collecting parameter values under canonical command keys and
 * formatting each one as the upper-cased key followed by a zero-padded number. A static alias map,
 * filled once, translates settings property names, older keys and the command keys themselves to
 * canonical keys. Because of this map, AddParam, ReplaceParam and RemoveParam accept any known
 * alias in any letter case. Constructors can preload every value from EldedexSettings or
 * DataPcbSettings. The static Get...Command methods format a single parameter without needing an
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Devices.DataPcb;

namespace BrisaVo.SDK.Devices
{
    internal class DataPcbCommands
    {
        #region Fields

        /// <summary>
        /// Keyed by canonical command key, so each command appears at most once: Add throws on a
        /// repeat, while ReplaceParam overwrites.
        /// </summary>
        private readonly Dictionary<string, int> _parameters;
        
        #endregion

        #region Ctors

        /// <summary>
        /// Shared by all instances; the first constructor fills it, and later ones find it non-null
        /// and skip rebuilding.
        /// </summary>
        private static Dictionary<string, string> _paramsMap;

        /// <summary>
        /// The map must exist before any parameter is added, since every Add/Replace/Remove indexes
        /// into it.
        /// </summary>
        public DataPcbCommands()
        {
            FillParamsMap();
            _parameters = new Dictionary<string, int>();
        }

        /// <summary>
        /// Chaining to this() guarantees the map and the dictionary exist before AddParams runs.
        /// </summary>
        public DataPcbCommands(EldedexSettings settings) : this()
        {
            AddParams(settings);
        }
        
        public DataPcbCommands(DataPcbSettings settings) : this()
        {
            AddParams(settings);
        }

        private void FillParamsMap()
        {
            if (_paramsMap != null)
                return;

            // Only used through nameof to obtain property names; its values are never read.
            var defaultSettings = new EldedexSettings();
            
            _paramsMap = new Dictionary<string, string>
            {
                { nameof(defaultSettings.FramesPerRequest).ToLower(),       DeviceConstants.SetFramesPerRequestCommandKey },
                { DeviceConstants.FramesPerRequestOldKey,                   DeviceConstants.SetFramesPerRequestCommandKey },
                { nameof(defaultSettings.Delay).ToLower(),                  DeviceConstants.SetDelayCommandKey },
                { nameof(defaultSettings.Latency).ToLower(),                DeviceConstants.SetLatencyCommandKey },
                { nameof(defaultSettings.Gain).ToLower(),                   DeviceConstants.SetGainCommandKey },
                { DeviceConstants.GainOldKey,                               DeviceConstants.SetGainCommandKey },
                { nameof(defaultSettings.IsFrameBeginningMarked).ToLower(), DeviceConstants.SetFrameEndMarkCommandKey },
                { DeviceConstants.FrameEndMarkOldKey.ToLower(),             DeviceConstants.SetFrameEndMarkCommandKey },
                { nameof(defaultSettings.Mmode).ToLower(),                  DeviceConstants.SetModeCommandKey },
                { DeviceConstants.FrameForRequestCountOld9plKey,            DeviceConstants.SetFrameForRequestCommandKey },
            };

            // The distinct values are copied into a list first because adding to _paramsMap while
            // enumerating its Values would throw. Each command key then maps from its lowercase
            // form to itself, so callers can pass the key directly. Dictionary.Add throws if that
            // lowercase form already exists as an alias.
            var values = _paramsMap.Values.Distinct().ToList();

            foreach (var value in values)
            {
                _paramsMap.Add(value.ToLower(), value);
            }
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Returns a custom numeric format string of zeros that sets the minimum digit count. With
        /// "000", 7 becomes "007", -5 becomes "-005", and 12345 is left unshortened. Unknown keys
        /// throw NotImplementedException.
        /// </summary>
        private static string ParamForValue(string paramName)
        {
            int zerosCount = 0;     // количество ведущих нулей для новой команды

            switch (paramName.ToLower())
            {
                case DeviceConstants.SetFramesPerRequestCommandKey:
                case DeviceConstants.SetSerialNumberKey:
                    zerosCount = 4;
                    break;

                case DeviceConstants.SetGainCommandKey:
                case DeviceConstants.SetDelayCommandKey:
                case DeviceConstants.SetLatencyCommandKey:
                    zerosCount = 3;
                    break;

                case DeviceConstants.SetModeCommandKey:
                    zerosCount = 2;
                    break;

                case DeviceConstants.SetFrameEndMarkCommandKey:
                    zerosCount = 1;
                    break;

                default:
                    throw new NotImplementedException();
            }

            return new string('0', zerosCount);
        }
        
        /// <summary>
        /// Добавляет к команде параметр параметр paramName со значением value.
        /// </summary>
        private static string FormatParam(string paramName, int value)
        {
            // For example, the delay key with value 42 produces the upper-cased key followed by
            // "042".
            var resultValue = paramName.ToUpper() + value.ToString(ParamForValue(paramName));
            return resultValue;
        }

        /// <summary>
        /// Produces a standalone one-parameter command, formatted the same way as a part of
        /// GetCombinedCommand.
        /// </summary>
        public static string GetSetFramesPerRequestCommand(int value)
        {
            var param = FormatParam(DeviceConstants.SetFramesPerRequestCommandKey, value);
            return param;
        }

        public static string GetSetModeCommand(Mmode mode)
        {
            var param = FormatParam(DeviceConstants.SetModeCommandKey, (int) mode);
            return param;
        }

        public static string GetSetGainCommand(int value)
        {
            var param = FormatParam(DeviceConstants.SetGainCommandKey, value);
            return param;
        }

        public static string GetSetDelayCommand(int value)
        {
            var param = FormatParam(DeviceConstants.SetDelayCommandKey, value);
            return param;
        }

        /// <summary>
        /// With a single-zero format, true yields the key plus "1" and false the key plus "0".
        /// </summary>
        public static string GetSetFrameEndMarkComand(bool frameEndMark)
        {
            var param = FormatParam(DeviceConstants.SetFrameEndMarkCommandKey, frameEndMark ? 1 : 0);
            return param;
        }
        
        /// <summary>
        /// Pads to at least four characters, so "57" becomes "0057" and longer serials stay
        /// unchanged. Unlike FormatParam, the key is not upper-cased here.
        /// </summary>
        public static string GetSetSerialNumberCommand(string serial)
        {
            serial = serial.PadLeft(4, '0');
            var param = DeviceConstants.SetSerialNumberKey + serial;
            return param;
        }

        #endregion


        #region IDataPcbCommands

        /// <summary>
        /// The name is lowercased and then mapped, so case and alias do not matter. An unknown name
        /// throws KeyNotFoundException. Adding a second alias of a key already present, such as the
        /// gain key after GainOldKey, throws ArgumentException.
        /// </summary>
        public void AddParam(string paramName, int value)
        {
            _parameters.Add(_paramsMap[paramName.ToLower()], value);
        }
        
        /// <summary>
        /// Calling this twice on the same instance throws, because the keys are already present.
        /// The call order sets the insertion order of the parameters.
        /// </summary>
        public void AddParams(EldedexSettings settings)
        {
            AddDelay(settings.Delay);
            AddGain(settings.Gain);
            AddFramesPerRequest(settings.FramesPerRequest);
            AddFrameEndMark(settings.IsFrameBeginningMarked);
            AddLatency(settings.Latency);
            AddMMode(settings.Mmode);
        }
        
        public void AddParams(DataPcbSettings settings)
        {
            AddDelay(settings.Delay);
            AddGain(settings.Gain);
            AddFramesPerRequest(settings.FramesPerRequest);
            AddFrameEndMark(settings.FrameEndMark);
            AddLatency(settings.Latency);
            AddMMode(settings.MMode);
        }
        
        public void ReplaceParam(char paramName, int value)
        {
            ReplaceParam(paramName.ToString(), value);
        }

        /// <summary>
        /// The indexer inserts the key when it is absent, so this also works for parameters never
        /// added.
        /// </summary>
        public void ReplaceParam(string paramName, int value)
        {
            _parameters[_paramsMap[paramName.ToLower()]] = value;
        }

        /// <summary>
        /// An unknown alias throws KeyNotFoundException; a known key that was never added is
        /// silently ignored.
        /// </summary>
        public void RemoveParam(string paramName)
        {
            _parameters.Remove(_paramsMap[paramName.ToLower()]);
        }
        
        public void AddDelay(int value)
        {
            AddParam(DeviceConstants.SetDelayCommandKey, value);
        }

        public void AddGain(int value)
        {
            AddParam(DeviceConstants.SetGainCommandKey, value);
        }

        public void AddLatency(int value)
        {
            AddParam(DeviceConstants.SetLatencyCommandKey, value);
        }

        public void AddFramesPerRequest(int value)
        {
            AddParam(DeviceConstants.SetFramesPerRequestCommandKey.ToLower(), value);
        }

        public void AddFrameEndMark(bool value)
        {
            AddParam(DeviceConstants.SetFrameEndMarkCommandKey.ToLower(), value ? 1 : 0);
        }
        
        public void AddMMode(Mmode value)
        {
            // An Undefined mode adds nothing, so the combined command then carries no mode part.
            if (value != Mmode.Undefined)
                AddParam(DeviceConstants.SetModeCommandKey.ToLower(), (int) value);
        }
        
        /// <summary>
        /// Concatenates the formatted parts with no separator, for example gain 5 and delay 20 as
        /// GAINKEY005DELAYKEY020. An empty collection yields an empty string.
        /// </summary>
        public string GetCombinedCommand()
        {
            var parts = new List<string>();

            foreach (var item in _parameters)
                parts.Add(FormatParam(item.Key, item.Value));

            var result = string.Join(string.Empty, parts);
            return result;
        }

        #endregion
    }
}
