/*
 * Holds one row of the statistics table as a map from column key to display text. The
 * nine-argument constructor fills every key of a row. The empty constructor exists so that
 * GetColumnsNames can be called to build the table's columns. CreateTable copies each entry into
 * the column of the same name, so the keys added here must match the names GetColumnsNames
 * returns. The order of the Add calls doesn't matter, only the keys.
 */
using System.Collections.Generic;

namespace BrisaVo.Core.Painters.Statistics
{
    class StatisticItems
    {
        private Dictionary<string, string> parameters;

        public StatisticItems(string name, string minPressure, string maxPressure, string avgPressure, string pointMaxPressure, string pointMinPressure, string force, string contactArea, string pressedSensels)
        {
            parameters = new Dictionary<string, string>();
            parameters.Add(global::f.fv(1192172724), name);
            parameters.Add(global::f.fv(1192172868), minPressure);
            parameters.Add(global::f.fv(1192172887), maxPressure);
            parameters.Add(global::f.fv(1192172902), avgPressure);
            parameters.Add(global::f.fv(1192172921), pointMinPressure);
            parameters.Add(global::f.fv(1192172808), pointMaxPressure);
            parameters.Add(global::f.fv(1192172827), force);
            parameters.Add(global::f.fv(1192172844), contactArea);
            parameters.Add(global::f.fv(1192172993), pressedSensels);
        }

        public StatisticItems()
        {
            parameters = new Dictionary<string, string>();
        }

        /// <summary>
        /// Returns the stored dictionary itself, so changes a caller makes to it also change this
        /// row.
        /// </summary>
        public Dictionary<string, string> GetParameters()
        {
            Dictionary<string, string> result = parameters;
            return result;
        }

        public string[] GetColumnsNames()
        {
            string[] names = new string[] {global::f.fv(1192172724), global::f.fv(1192172868), global::f.fv(1192172887), global::f.fv(1192172902), global::f.fv(1192172827), global::f.fv(1192172921), global::f.fv(1192172808), global::f.fv(1192172844), global::f.fv(1192172993)};
            string[] result = names;
            return result;
        }
    }
}
