/*
 * Internal text file contract: name without extension, full path and a StreamReader.
 */
using System.IO;

namespace BrisaVo.SDK.Tools
{
    internal interface ITextFile
    {
        string FileNameWithoutExtension { get; }
        string FilePath { get; }

        StreamReader GetStream();
    }
}
