/*
 * Reads and writes a settings file by parsing the whole file again on every call. Read builds a
 * case-insensitive map from section names to key/value maps. ReadValue and ReadBool look values up
 * in that map. WriteValue changes one key in the map and rewrites the file from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BrisaVo.SDK.Configs
{
    /// <summary>
    /// An ini file of [sections] and key=value lines in the application folder. Keys before the
    /// first section belong to the section with an empty name.
    /// </summary>
    internal class ConfigStore
    {
        private readonly string _path;

        public ConfigStore() : this(Path.Combine(Config.Folder.App, "Config.ini"))
        {
        }

        public ConfigStore(string path)
        {
            _path = path;
        }

        /// <summary>
        /// An empty string when the section or key is missing.
        /// </summary>
        public string ReadValue(string section, string key)
        {
            return Read().TryGetValue(section, out var values) && values.TryGetValue(key, out var value) ? value : string.Empty;
        }

        public bool ReadBool(string key)
        {
            string value = ReadValue(string.Empty, key);
            // True for "1" or for "true" in any letter case; an empty or missing value gives
            // false.
            return value == "1" || bool.TryParse(value, out bool flag) && flag;
        }

        public void WriteValue(string section, string key, string value)
        {
            var sections = Read();
            if (!sections.ContainsKey(section))
                sections[section] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            sections[section][key] = value;

            var lines = new List<string>();
            // OrderBy on a bool puts false first, so the unnamed section's keys are written before
            // any header, where Read assigns them back to it; OrderBy is stable, so the other
            // sections keep their order.
            foreach (var pair in sections.OrderBy(s => s.Key != string.Empty))
            {
                if (pair.Key != string.Empty)
                    lines.Add($"[{pair.Key}]");
                lines.AddRange(pair.Value.Select(v => $"{v.Key}={v.Value}"));
            }
            // Every line is written fresh, so comment lines and blank lines of the old file are
            // not kept.
            File.WriteAllLines(_path, lines);
        }

        private Dictionary<string, Dictionary<string, string>> Read()
        {
            var sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            // The unnamed section always exists and stays current until the first header, so keys
            // above any header land in it.
            var current = sections[string.Empty] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // A missing file reads as just the empty unnamed section; WriteValue then creates the
            // file.
            if (!File.Exists(_path))
                return sections;

            foreach (var line in File.ReadAllLines(_path).Select(l => l.Trim()))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2);
                    // A repeated header reopens the existing map, so its keys merge; a later
                    // duplicate key overwrites an earlier one.
                    if (!sections.TryGetValue(name, out current))
                        current = sections[name] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }
                else if (line.Contains("=") && !line.StartsWith(";"))
                {
                    // The split is at the first '=', so a value may contain '='; "a=b=c" gives key
                    // "a" and value "b=c".
                    int split = line.IndexOf('=');
                    current[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
            return sections;
        }
    }
}
