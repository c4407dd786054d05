/*
 * Zeroes each sensel whose mask entry is false; a null mask leaves the frame as it is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Configs;

internal sealed class FrameMaskApplier
{
    public void ApplyMask(BrisaVo.SDK.Models.IDataFrame frame, BrisaVo.SDK.Models.FrameMask mask)
    {
        if (mask == null)
        {
            return;
        }

        var array = frame.GetArray();
        var array2 = mask.GetArray();
        var width = frame.Width;
        var height = frame.Height;

        for (var i = 0; i < width; i++)
        {
            for (var j = 0; j < height; j++)
            {
                // Both arrays are indexed row by row as width*row+column, so the mask needs at
                // least width*height entries laid out like the frame.
                if (!array2[width*j + i])
                {
                    array[width*j + i] = 0;
                }
            }
        }
    }
}
