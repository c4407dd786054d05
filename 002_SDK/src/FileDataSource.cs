/*
 * Calibration source backed by a file path; each call reads straight from the file system.
 * OpenText returns an open reader that the caller must dispose.
 */
using System.IO;

internal sealed class FileDataSource : CalibrationSource
{
    private readonly string path;

    public FileDataSource(string a)
    {
        this.path = a;
    }

    public string GetName()
    {
        return Path.GetFileNameWithoutExtension(this.path);
    }

    public string GetPath()
    {
        return this.path;
    }

    public StreamReader OpenText()
    {
        StreamReader result = File.OpenText(this.path);
        return result;
    }

    public string[] ReadLines()
    {
        string[] result = File.ReadAllLines(this.path);
        return result;
    }

    public override string ToString()
    {
        // Path.GetFileName returns null for a null path, and the fallback text covers that case.
        string result = Path.GetFileName(this.path) ?? "Unknown Resource";
        return result;
    }
}
