/*
 * Holds one SenselCreepCompensator per cell, each built from the source's curve for that cell and
 * the cell's value in the baseline frame. Compensate rewrites every cell of a later frame through
 * that cell's compensator, passing the frame timestamp, and clamps the result to UInt16.
 */
using BrisaVo.SDK.Calibration.Creep.Sources;
using BrisaVo.SDK.Creep;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration.Creep.Compensators
{
    internal class FrameCreepCompensator : ICreepCompensator
    {
        private readonly SenselCreepCompensator[,] _sensorCompensators;
        public FrameCreepCompensator(IDataFrame f, ICreepCurveSource source, CreepCompensatorOptions options)
        {
            var width = f.Width;
            var height = f.Height;
            _sensorCompensators = new SenselCreepCompensator[width, height];

            for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                    _sensorCompensators[x, y] = new SenselCreepCompensator(source.GetCurve(x, y), f.Get(x, y), options);
        }
        public void Compensate(IDataFrame f)
        {
            // Cells index the array built from the baseline frame's width and height, so each
            // frame passed here is read at those same coordinates.
            f.SetAll((value, point) => _sensorCompensators[point.X, point.Y].Compensate(f.TimeStamp, value).ToClampedUInt16());
        }

    }

}
