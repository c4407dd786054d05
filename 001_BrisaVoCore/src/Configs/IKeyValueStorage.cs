/*
 * Declares a named settings store with typed get and set pairs for strings, ints, bools, Points
 * and Sizes, plus Save.
 */
using System.Drawing;

namespace BrisaVo.Core.Configs
{
    /// <summary>
    /// Application settings storage
    /// </summary>
    public interface IKeyValueStorage
    {
        /// <summary>
        /// This is the only getter that takes no fallback value.
        /// </summary>
        string Get(string name);
        string Get(string name, string defaultValue);
        void Set(string name, string value);
        int Get(string name, int defaultValue);
        void Set(string name, int value);
        bool Get(string name, bool defaultValue);
        void Set(string name, bool value);
        Point Get(string name, Point defaultValue);
        void Set(string name, Point value);
        Size Get(string name, Size defaultValue);
        void Set(string name, Size value);
        void Save();
    }
}
