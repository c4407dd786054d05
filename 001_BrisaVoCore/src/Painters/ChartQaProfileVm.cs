/*
 * Holds the display strings and an enabled flag for one chart profile entry; it has no logic.
 */
namespace BrisaVo.Core.Painters
{
    internal class ChartQaProfileVm
    {
        public string Name { get; set; }
        public string WeightInLb { get; set; }
        public string Deviation { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsEnable { get; set; }
    }
}
