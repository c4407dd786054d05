/*
 * Stores a serialized object's values as name/value pairs and reads them back with typed getters.
 * All lookups go through IndexOf, and all numeric, enum and nullable reads go through ConvertTo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace BrisaVo.SDK.Serialization
{
    /// <summary>
    /// The named values of one serialized object, kept in the order they were added.
    /// </summary>
    public class MxSerializationInfo : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _values = new List<KeyValuePair<string, object>>();

        public void AddValue(string name, object value)
        {
            int index = IndexOf(name);
            // A repeated name is overwritten at its first position, so adding it again does not
            // move it to the end and names stay unique.
            if (index >= 0)
                _values[index] = new KeyValuePair<string, object>(name, value);
            else
                _values.Add(new KeyValuePair<string, object>(name, value));
        }

        public bool ContainsName(string name)
        {
            return IndexOf(name) >= 0;
        }

        public object GetValue(string name)
        {
            int index = IndexOf(name);
            // A missing name throws; Get, the string overload with a default, and the nullable
            // getters return a fallback instead.
            if (index < 0)
                throw new SerializationException($"Value '{name}' was not found.");
            return _values[index].Value;
        }

        /// <summary>
        /// Returns the default when the value is missing; a stored number is converted to T, an
        /// enum included.
        /// </summary>
        public T Get<T>(string name, T defaultValue)
        {
            // When a stored null is read with a non-nullable value type T, the cast throws.
            return ContainsName(name) ? (T)ConvertTo(GetValue(name), typeof(T)) : defaultValue;
        }

        public int GetInt32(string name) => (int)ConvertTo(GetValue(name), typeof(int));

        public long GetInt64(string name) => (long)ConvertTo(GetValue(name), typeof(long));

        public ushort GetUInt16(string name) => (ushort)ConvertTo(GetValue(name), typeof(ushort));

        public double GetDouble(string name) => (double)ConvertTo(GetValue(name), typeof(double));

        public bool GetBoolean(string name) => (bool)ConvertTo(GetValue(name), typeof(bool));

        public DateTime GetDateTime(string name) => (DateTime)ConvertTo(GetValue(name), typeof(DateTime));

        /// <summary>
        /// Casts without converting, so a stored value that is not a string throws
        /// InvalidCastException.
        /// </summary>
        public string GetString(string name) => (string)GetValue(name);

        public string GetString(string name, string defaultValue) => ContainsName(name) ? (string)GetValue(name) : defaultValue;

        /// <summary>
        /// ConvertTo converts to the underlying double, and a stored null stays null.
        /// </summary>
        public double? GetNullableDouble(string name) => ContainsName(name) ? (double?)ConvertTo(GetValue(name), typeof(double?)) : null;

        public int? GetNullableInt32(string name) => ContainsName(name) ? (int?)ConvertTo(GetValue(name), typeof(int?)) : null;

        /// <summary>
        /// Records the version of the program that wrote the object.
        /// </summary>
        public void WriteApplicationVersion()
        {
            // GetEntryAssembly can return null, for example when called from unmanaged code, so
            // this falls back to the executing assembly.
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            AddValue("ApplicationVersion", assembly.GetName().Version.ToString());
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private int IndexOf(string name)
        {
            // The match is ordinal and case-sensitive, so names that differ only in case are
            // separate entries.
            return _values.FindIndex(pair => pair.Key == name);
        }

        private static object ConvertTo(object value, Type type)
        {
            // For example, int? becomes int, so a stored long 5 converts to int 5.
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || target.IsInstanceOfType(value))
                return value;
            // Enum.ToObject maps the stored integer to a member; 2 with target Mmode gives
            // Mmode.M2.
            if (target.IsEnum)
                return Enum.ToObject(target, value);
            // ChangeType needs an IConvertible value and uses the current culture; a stored string
            // "3.5" with a double target is parsed with it.
            return Convert.ChangeType(value, target);
        }
    }
}
