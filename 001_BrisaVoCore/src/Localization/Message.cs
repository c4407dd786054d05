namespace BrisaVo.Core.Localization
{
    /// <summary>
    /// Texts of messages to the user.
    /// </summary>
    public static class Message
    {
        public const string EldedexReachedTheMemoryLimit = "The program has reached its memory limit. Close some sessions and try again.";

        public const string IssueWithDeviceConnection = "There is an issue with the device connection.";

        public const string UnknownError = "An unknown error occurred.";

        public const string MessageBoxHeadline = "Thin out";

        public const string ThereAreNotFramesToThinOut = "There are no frames to thin out.";

        /// <summary>
        /// {0} is the number of frames.
        /// </summary>
        public const string DeleteAlternateFramesConfirmationMessage = "The session has {0} frames. Delete nine of every ten frames?";

        /// <summary>
        /// {0} is the number of frames left.
        /// </summary>
        public const string FramesHasBeenThinnedOut = "The frames have been thinned out; {0} frames are left.";
    }
}
