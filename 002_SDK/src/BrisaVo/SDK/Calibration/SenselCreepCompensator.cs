/*
 * Compensates one sensel's readings for creep by dividing each value by a factor from a creep
 * curve. Each reading is compared with releaseLine to record presses and releases in a CreepTimer;
 * the factor depends on the seconds since the current creep episode began and is recomputed at
 * most once per check interval.
 */
using BrisaVo.SDK.Calibration.Creep.Sources;
using System;
using BrisaVo.SDK.Creep;
namespace BrisaVo.SDK.Calibration
{
    internal class SenselCreepCompensator
    {
        readonly ICreepCurve curve;
        readonly ushort       releaseLine;
        readonly BrisaVo.SDK.Creep.CreepCompensatorOptions options;

        readonly CreepTimer creepTimer;
        /// <summary>
        /// Time of the last factor calculation, starting at DateTime.MinValue.
        /// </summary>
        DateTime currentTime;
        double currentFactor;

        public SenselCreepCompensator(ICreepCurve curve, ushort releaseLine, CreepCompensatorOptions options) 
        {
            this.curve                      = curve;
            this.releaseLine                = releaseLine;
            this.options                    = options;

            this.creepTimer                 = new CreepTimer();
            this.currentTime                = DateTime.MinValue;
        }

        /// <summary>
        /// Компенсация крипа для указанного значения
        /// </summary>
        /// <param name="time">N62-tics = DateTime. Соблюдается монотонность. Но выборочно. Не для всех точек. Пропуски есть.</param>
        /// <param name="value">Сырое значения датчика</param>
        /// <returns>Скомпенсированное значения </returns>
        public double Compensate(DateTime time, float value)
        {
            // The timer is updated first so the factor sees this reading's press state.
            this.checkAndUpdateCreepTimer(time, value);
            var factor  = this.getFactor(time);
            var result  = value / factor;
            return result;
        }


        private double getFactor(DateTime time)
        {
            // Within FrequencyCheckInSeconds of the last calculation the cached factor is reused,
            // even if the press state has changed since.
            if (DateTimeExtension.DifferenceInSec(time, this.currentTime) <= this.options.FrequencyCheckInSeconds) {
                return this.currentFactor;
            }

            this.currentTime = time;
            // The curve applies only while pressed, the last press being later than the last
            // release; otherwise factor 1 leaves values unchanged.
            if (this.creepTimer.PressureTime > this.creepTimer.ReleaseTime)
            {
                var diff = DateTimeExtension.DifferenceInSec(time, this.creepTimer.CreepEffectTime);
                this.currentFactor = this.curve.GetFactor(diff);
            }
            else{
                this.currentFactor = 1;
            }

            return this.currentFactor;
        }

        private void checkAndUpdateCreepTimer(DateTime time, float value)
        {
            if (value <= this.releaseLine) {
                if (this.creepTimer.PressureTime > this.creepTimer.ReleaseTime) {
                    this.creepTimer.ReleaseTime = time;
                }
            }
            else if (this.creepTimer.ReleaseTime > this.creepTimer.PressureTime) {
                var diff = DateTimeExtension.DifferenceInSec(time, this.creepTimer.ReleaseTime);
                // A release shorter than MaxReleaseTimeInSeconds keeps the old creep start, so
                // creep keeps accumulating across brief lifts.
                if (diff >= this.options.MaxReleaseTimeInSeconds) {
                    this.creepTimer.CreepEffectTime = time;
                }
                this.creepTimer.PressureTime = time;
            }
        }
    }
}
