/*
 * Holds constant texts: the two key names LegendManagerMin and LegendManagerMax, and error
 * messages, one of which is a format string with a {0} slot for the sender.
 */
namespace BrisaVo.Core
{
    /// <summary>
    /// Message texts and the palette's storage keys.
    /// </summary>
    internal static class Res
    {
        public const string MdLegendManagerMin = "LegendManagerMin";

        public const string MdLegendManagerMax = "LegendManagerMax";

        public const string MdIncorrectArgumentsInMethodToSetRangeInPalette = "Incorrect arguments in the method that sets the palette range.";

        public const string MdStoreMiddlewareException = "A store middleware failed.";

        public const string MdErroInReducerForSender = "Error in the reducer for {0}.";
    }
}
