/*
 * Converts drawn masks to and from a line-based text layout: a property line, a blank line, a
 * column header line, then one line per mask. Serialize writes this header from the first mask,
 * and Deserialize reads it back, checks a marker property, takes the mask size from it and maps
 * columns by name before parsing the remaining lines. Both are lazy iterators, so no work happens
 * until the caller enumerates them.
 */
namespace BrisaVo.Core.Serialization
{
    using BrisaVo.Core.Masks;
    using BrisaVo.SDK.Exceptions;
    using BrisaVo.SDK.Extensions;
    using BrisaVo.SDK.Models;
    using BrisaVo.SDK.Serialization;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    internal partial class CustomMaskSerializer
    {
        /// <summary>
        /// Because this is an iterator, the format check below throws when the caller first
        /// enumerates the result, not when this method is called.
        /// </summary>
        private IEnumerable<DrawnMask> Deserialize(IEnumerable<string> lines)
        {
            using (IEnumerator<string> enumerator = lines.GetEnumerator())
            {
                enumerator.MoveNext();
                IDictionary<string, string> properties = this.ParseProperties(enumerator.Current);
                if (!properties.ContainsKey(Constants.czv) || properties[Constants.czv] != Constants.czw)
                {
                    throw EldedexException.User(BrisaVo.Core.R.g.a("19800"));
                }
                // Every mask line below is parsed against this one size taken from the header.
                Size size = new Size(int.Parse(properties[Constants.czx]), int.Parse(properties[Constants.czu]));
                // The first step skips the blank line that SerializeHeader writes after the
                // property line, and the second lands on the column header.
                enumerator.MoveNext();
                enumerator.MoveNext();
                string[] fields = this.lineParser.Parse(enumerator.Current);
                int maskIndex = fields.FindIndex<string>(IsMaskColumn);
                foreach (CsvColumnInfo column in this.columns)
                {
                    column.FindColumnByName(fields);
                }
                while (enumerator.MoveNext())
                {
                    yield return this.ParseMask(enumerator.Current, size, maskIndex);
                }
            }
        }

        /// <summary>
        /// Yields bits row by row, so for a 2x2 mask the order is (0,0), (1,0), (0,1), (1,1).
        /// </summary>
        private IEnumerable<int> GetBits(DrawnMask mask)
        {
            for (int y = 0; y < mask.Height; y++)
            {
                for (int x = 0; x < mask.Width; x++)
                {
                    yield return mask.Get(x, y) ? 1 : 0;
                }
            }
        }

        private IEnumerable<string> Serialize(IList<DrawnMask> masks)
        {
            if (masks.IsEmpty<DrawnMask>())
            {
                yield break;
            }
            // Properties and columns come from the first mask only, matching Deserialize, which
            // applies one header to every mask.
            foreach (string line in this.SerializeHeader(masks.First<DrawnMask>()))
            {
                yield return line;
            }
            foreach (DrawnMask mask in masks)
            {
                yield return this.SerializeMask(mask);
            }
        }

        private IEnumerable<string> SerializeHeader(DrawnMask mask)
        {
            IEnumerable<KeyValuePair<string, string>> properties = this.GetProperties(mask);
            yield return this.lineFormatter.Combine(properties.Select<KeyValuePair<string, string>, string>(o => o.Value));
            yield return string.Empty;
            yield return this.FormatColumnHeader(mask);
        }
    }
}
