/*
 * Keeps a separate creep curve for each sensel in a jagged list of rows that grows on demand.
 */
using BrisaVo.SDK.Calibration.Creep.Sources;
using System.Collections.Generic;

namespace BrisaVo.SDK.Calibration
{
    class CreepCurvePerSenselSource : ICreepCurveSource
    {
        readonly List<List<ICreepCurve>> source;

        public CreepCurvePerSenselSource()
        {
            this.source = new List<List<ICreepCurve>>();
        }

        public ICreepCurve GetCurve(int row, int col)
        {
            List<ICreepCurve> rowSource = getRowSource(row);
            ICreepCurve curve = rowSource[col];
            return curve;
        }
        /// <summary>
        /// Pads the row with nulls up to col, so slots between set columns read back as null.
        /// </summary>
        public void SetCurve(int row, int col, ICreepCurve curve)
        {
            List<ICreepCurve> rowSource = getRowSource(row);

            while (rowSource.Count <= col)
                rowSource.Add(null);

            rowSource[col] = curve;
        }

        /// <summary>
        /// Missing rows are created even on a read, so GetCurve never fails on the row, but it
        /// throws for a column beyond the row's length.
        /// </summary>
        private List<ICreepCurve> getRowSource(int row)
        {
            while (this.source.Count <= row)
                source.Add(new List<ICreepCurve>());

            List<ICreepCurve> rowSource = source[row];
            return rowSource;
        }
    }
}
