/*
 * Groups the sensor readings taken for one nominal target: a fixed target value and three
 * replaceable lists of real-target, nominal-load and real-load readings.
 */
using System.Collections.Generic;

namespace BrisaVo.SDK.Calibration
{
    class LineAdjustmentMeasure
    {
        readonly double target;
        List<double> sensorValuesRealTarget = new List<double>();
        List<double> sensorValuesNominalLoad = new List<double>();
        List<double> sensorValuesRealLoad = new List<double>();

        public LineAdjustmentMeasure(double target)
        {
            this.target = target;
        }

        public double NominalTarget => this.target;
        /// <summary>
        /// Each setter replaces the list object itself, so a caller still holding the old list
        /// stops seeing new values.
        /// </summary>
        public List<double> RealTargets { get => this.sensorValuesRealTarget; set => this.sensorValuesRealTarget = value; }
        public List<double> NominalLoads { get => this.sensorValuesNominalLoad; set => this.sensorValuesNominalLoad = value; }
        /// <summary>
        /// Hysteresis returns this same list object, so replacing RealLoads also changes what
        /// Hysteresis returns.
        /// </summary>
        public List<double> RealLoads { get => this.sensorValuesRealLoad; set => this.sensorValuesRealLoad = value; }
        // The reading at each nominal load, as the line-adjustment debug table shows it.
        public List<double> Hysteresis => this.sensorValuesRealLoad;
    }
}
