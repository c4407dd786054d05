using System.Drawing;

namespace BrisaVo.Core.Acts
{
    /// <summary>
    /// Reports the sensel the user picked on the 2D map.
    /// </summary>
    public struct CurrentSenselChangedAct : IAct
    {
        public CurrentSenselChangedAct(Point sensel) : this()
        {
            Sensel = sensel;
        }

        public string Code
        {
            get { return Act.CURRENT_SENSEL_CHANGED; }
        }

        public Point Sensel { get; private set; }
    }
}
