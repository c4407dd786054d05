/*
 * Texts of messages to the user. Two of them return the constants of Message, so both places give
 * the same text.
 */
namespace BrisaVo.Core.Localization
{
    /// <summary>
    /// Texts of messages to the user (Lang.Message).
    /// </summary>
    public class LangMessage
    {
        public string CalibrationFormatIsBroken => "The calibration file format is broken.";

        public string EldedexReachedTheMemoryLimit => Message.EldedexReachedTheMemoryLimit;

        public string IssueWithDeviceConnection => Message.IssueWithDeviceConnection;

        public string SelectionsAreNotDefined => "No selections are defined.";

        /// <summary>
        /// The path is put into the text as given; a null path leaves a blank there.
        /// </summary>
        public string FileCannotBeOpen(string path)
        {
            return string.Format("The file {0} cannot be opened.", path);
        }
    }
}
