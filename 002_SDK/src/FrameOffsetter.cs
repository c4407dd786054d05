/*
 * Copies a rectangular window of a data frame, starting at a given offset, into a new frame of the
 * requested size. An app setting can make the copy throw when the window would reach outside the
 * source frame.
 */
using System.Configuration;
using System.Drawing;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;

internal sealed class FrameOffsetter:IFrameOffsetter
{
    public IDataFrame ApplyOffsetAndCut(IDataFrame frame, Point offset, Size size)
    {
        // With a zero offset and a matching size, the input frame itself is returned rather than a
        // new one.
        if (offset.X == 0 && offset.Y == 0 && size == frame.Size)
        {
            return frame;
        }
        
        var valueFailInput = ConfigurationManager.AppSettings["FailIfFrameSizeIsWrong"];

        // The check runs only when the setting parses as true; a missing or unparsable value skips
        // it.
        if (bool.TryParse(valueFailInput, out var failInput) && failInput && ((offset.Y < 0 || offset.Y + size.Height > frame.Height) || (offset.Y < 0 || offset.X + size.Width > frame.Width)))
        {
            throw new MxWrongFrameSizeException(
                $"Wrong frame size. Have to be <{size}> but with offset <{offset}> the current size is <{frame.Size}>");
        }

        return ApplyOffsetAndCut(frame, frame.Clone(size), offset, size);
    }

    /// <summary>
    /// Применить оффсет к кадру, и обрезать кадр по новому размеру.
    /// </summary>
    private IDataFrame ApplyOffsetAndCut(IDataFrame frame, IDataFrame emptyNewFrame, Point offset, Size size)
    {
        for (var y = 0; y < size.Height; y++)
        {
            for (var x = 0; x < size.Width; x++)
            {
                // Target pixel (x, y) is read from source (offset.X + x, offset.Y + y); with
                // offset (2, 3), target (0, 0) reads source (2, 3).
                var pixel = frame.Get(offset.X + x, offset.Y + y);
                emptyNewFrame.Set(x, y, pixel);
            }
        }
        return emptyNewFrame;


    }
}
