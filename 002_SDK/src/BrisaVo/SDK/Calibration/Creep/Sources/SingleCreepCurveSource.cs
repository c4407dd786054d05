/*
 * Supplies one shared creep curve for every sensel: GetCurve ignores both coordinates and returns
 * the curve given to the constructor.
 */
namespace BrisaVo.SDK.Calibration.Creep.Sources
{
    class SingleCreepCurveSource : ICreepCurveSource
    {
        readonly ICreepCurve curve;
        public SingleCreepCurveSource(ICreepCurve curve)
        {
            this.curve = curve;
        }

        public ICreepCurve GetCurve(int x, int y)
        {
            ICreepCurve res = this.curve;
            return res;
        }
    }
}
