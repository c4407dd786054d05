/*
 * Data holder for one line-adjustment measurement: a nominal target resistance fixed at
 * construction and three lists of doubles that start empty. The getters return the lists
 * themselves, so callers fill them in place, and the setters replace them; nothing checks their
 * lengths against each other or against the target.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace BrisaVo.SDK
{
    public class LineAdjustmentMeasureInOhm
	{
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly double nominalTargetInOhm;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<double> realTargetsInRaw = new List<double>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<double> nominalLoadsInOhm = new List<double>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<double> realLoadsInRaw = new List<double>();

		public LineAdjustmentMeasureInOhm(double nominalTargetInOhm)
		{
			this.nominalTargetInOhm = nominalTargetInOhm;
		}

        public double NominalTargetInOhm => this.nominalTargetInOhm;

		public List<double> RealTargetsInRaw
		{
			get
			{
				return this.realTargetsInRaw;
			}
			set
			{
				this.realTargetsInRaw = value;
			}
		}

		public List<double> NominalLoadsInOhm
		{
			get
			{
				return this.nominalLoadsInOhm;
			}
			set
			{
				this.nominalLoadsInOhm = value;
			}
		}

		public List<double> RealLoadsInRaw
		{
			get
			{
				return this.realLoadsInRaw;
			}
			set
			{
				this.realLoadsInRaw = value;
			}
		}
	}
}
