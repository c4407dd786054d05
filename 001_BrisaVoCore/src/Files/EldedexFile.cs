using BrisaVo.Dialogs;

namespace BrisaVo.Core.Files
{
    /// <summary>
    /// A file chosen to save a session to and what to write into it.
    /// </summary>
    public class EldedexFile
    {
        public string Path { get; set; }

        public FileContentType ContentType { get; set; }
    }
}
