namespace BrisaVo.Core.Formula
{
    /// <summary>
    /// Frame numbers From to To, both included, read from a formula cache.
    /// </summary>
    public struct FormulaMaskRange
    {
        public FormulaMaskRange(int from, int to)
        {
            From = from;
            To = to;
        }

        public int From { get; }

        public int To { get; }
    }
}
