/*
 * Writes drawn masks to a CSV text file and reads them back. The first line is a column header:
 * the mask property columns, then a matrix header. Each mask then takes two lines: a property line
 * of key and value pairs giving its name and size, and a data row with its properties followed by
 * its bits as 0 or 1. Deserialize uses the header to locate the columns, the property line for the
 * size, and the data row to build each DrawnMask.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using BrisaVo.Core.Masks;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Tools;

namespace BrisaVo.Core.Serialization
{
  class CustomMaskSerializer
  {
    private readonly FrameCsvSerializer frameSerializer;
    private readonly CsvWriter csvWriter;
    private readonly ICsvParser csvParser;
    /// <summary>
    /// The property columns, in order. They are written at the start of the header and of each data
    /// row, and their count is the cell index where the bits begin.
    /// </summary>
    private readonly IList<ICsvColumn<DrawnMask>> batchDescriptor;

    public CustomMaskSerializer(string seporator = ",")
    {
      this.csvWriter = new CsvWriter(seporator);
      this.csvParser = new CsvParser(seporator);
      
      this.frameSerializer = new FrameCsvSerializer(seporator);

      this.batchDescriptor = new List<ICsvColumn<DrawnMask>>
                                       {
                                         new CsvColumn<DrawnMask>(r => r.Name),
                                         new CsvColumn<DrawnMask>(r => r.Active),
                                         new CsvColumn<DrawnMask>(r => r.Shaded),
                                         new CsvColumn<DrawnMask>(r => r.Color)
                                       };
    }

    public void SerializeAndSave(List<DrawnMask> masks, string fileName)
    {
      using (var sw = new StreamWriter(fileName))
      {
        foreach (var s in this.Serialize(masks))
        {
          sw.WriteLine(s);
        }
      }
    }

    public IEnumerable<string> Serialize(IList<DrawnMask> masks)
    {
      // The matrix part of the header is built from the first mask alone.
      yield return this.SerializeHeader(masks.FirstOrDefault());

      foreach (var mask in masks)
      {
        yield return this.MakeMaskBatch(mask);

        foreach (var frame in this.GetFrameData(mask))
        {
          yield return frame;
        }
      }
    }

    private string SerializeHeader(DrawnMask mask)
    {
      var header = this.csvWriter.Combine(this.batchDescriptor.Select(column => column.Name));

      header = this.csvWriter.Combine(
        header,
        this.frameSerializer.GetMatrixHeader<bool>(mask, null));

      return header;
    }

    /// <summary>
    /// The mask row: the mask's properties as the column header names them, then its bits row
    /// by row.
    /// </summary>
    private IEnumerable<string> GetFrameData(DrawnMask mask)
    {
      var batch = this.csvWriter.Combine(this.batchDescriptor.Select(item => item.Get(mask)));

      // true is written as 1 and false as 0. ParseMask reads any value of 1 or more back as true.
      yield return this.csvWriter.Combine(batch, this.csvWriter.Combine(mask.GetArray().Select(bit => bit ? 1 : 0)));
    }

    private Dictionary<string, string> GetMaskProperties(DrawnMask mask)
    {
      // The creation date is the time of writing, formatted with the invariant culture so it reads
      // the same whatever the machine's regional settings.
      var properties = new Dictionary<string, string>
                {
                  {MaskPropertyConstants.Name, mask.Name},
                  {MaskPropertyConstants.Version, MaskPropertyConstants.Version1},
                  {MaskPropertyConstants.Comment, MaskPropertyConstants.Comment1},
                  {MaskPropertyConstants.Width, mask.Width.ToString()},
                  {MaskPropertyConstants.Height, mask.Height.ToString()},
                  {MaskPropertyConstants.Creationdate, DateTime.Now.ToString(CultureInfo.InvariantCulture)}
                };

      return properties;
    }

    /// <summary>
    /// The mask's property line: Name first, so the reader knows a new mask begins, then the
    /// size the following row is read with.
    /// </summary>
    private string MakeMaskBatch(DrawnMask mask)
    {
      var combined = this.csvWriter.Combine(
        this.GetMaskProperties(mask).Select(item => item.Key + MaskPropertyConstants.Assigner + item.Value));

      return combined;
    }

    private IEnumerable<int> GetFrameHeader(IFrame<bool> frame)
    {
      for (var x = 0; x < frame.Width; x++)
      {
        yield return x;
      }
    }

    private Dictionary<string, string> ParseHeader(string line)
    {
      // Every cell must be a key and value pair, and a repeated key makes ToDictionary throw.
      var retvalue = this.csvParser.Parse(line)
        .Select(item => this.ParseProperty(item))
        .ToDictionary(item => item.Key, item => item.Value);

      return retvalue;
    }

    private KeyValuePair<string, string> ParseProperty(string item)
    {
      // Empty parts are dropped, so a property with an empty value, such as an empty mask name,
      // leaves one part and throws. A value that contains the assigner keeps only the part before
      // it.
      var split = item.Split(new[] { MaskPropertyConstants.Assigner }, StringSplitOptions.RemoveEmptyEntries);
      if (split.Length < 2)
      {
        throw EldedexException.User(
          "Должен быть согласован формат столбца");
      }

      return new KeyValuePair<string, string>(split[0], split[1]);
    }

    public List<DrawnMask> LoadAndDeserialize(string fileName)
    {
      using (var sr = new StreamReader(fileName))
      {
        // FileEnumerable starts at the beginning of the file; Deserialize reads the column header
        // from its first line.
        var lines = new FileEnumerable(sr, true);
        // ToList runs the lazy Deserialize while the reader is still open. Returning the sequence
        // itself would read from the reader after the using block has disposed it.
        return Deserialize(lines).ToList();
      }
    }

    public IEnumerable<DrawnMask> Deserialize(IEnumerable<string> lines)
    {
      // The first line passed in is the file header; it gives the columns of the mask properties.
      var first = true;
      Dictionary<string, string> maskDictonary = null;
      var size = Size.Empty;
      int dataStartIndex = -1;

      foreach (var line in lines)
      {
        if (first)
        {
          first = false;
          var columns = this.csvParser.Parse(line);
          foreach (var descriptor in this.batchDescriptor)
          {
            // Each descriptor finds its column in the header before any row is read, and Update
            // later applies it to each data row.
            descriptor.FindColumnByName(columns);
          }
          continue;
        }

        // A line starting with the Name key opens a new mask. Its Width and Height must parse as
        // integers or int.Parse throws, and a missing key throws from the dictionary lookup.
        if (line.StartsWith(MaskPropertyConstants.Name))
        {
          maskDictonary = this.ParseHeader(line);

          size = new Size(
            int.Parse(maskDictonary[MaskPropertyConstants.Width]),
            int.Parse(maskDictonary[MaskPropertyConstants.Height]));

          // The bits of a mask row follow its property columns.
          dataStartIndex = this.batchDescriptor.Count;
        }
        else if (maskDictonary != null)
        {
          yield return this.ParseMask(line, size, dataStartIndex);
        }
        else
        {
          // A data row that comes before any property line has no size to be read with, so it is
          // rejected.
          throw EldedexException.User(string.Format("Отсутствуют данные маски:{0}", line));
        }
      }
    }

    private DrawnMask ParseMask(string line, Size size, int dataStartIndex)
    {
      var chars = csvParser.Parse(line);

      // The mask takes its size from the preceding property line; the descriptors are then applied
      // to the row's cells.
      var mask = new DrawnMask(size, Color.White, string.Empty);
      foreach (var descriptor in this.batchDescriptor)
      {
        descriptor.Update(mask, chars);
      }

      for (int y = 0; y < mask.Height; y++)
      {
        for (int x = 0; x < mask.Width; x++)
        {
          // Bits follow the property cells row by row. For example, with four property columns and
          // a width of 3, the cell for x = 1, y = 2 is at 4 + 2 * 3 + 1 = 11.
          var index = dataStartIndex + y * mask.Width + x;
          var val = int.Parse(chars[index]);
          mask.Set(x, y, val >= 1);
        }
      }

      return mask;
    }
  }
}
