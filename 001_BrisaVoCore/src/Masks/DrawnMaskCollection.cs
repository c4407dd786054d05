using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Masks
{
    /// <summary>
    /// The masks of one session in order; a mask's No is its position, so No 0 is the full-frame
    /// mask the collection starts with.
    /// </summary>
    public class DrawnMaskCollection : IEnumerable<DrawnMask>
    {
        private static readonly Color[] MaskColors =
        {
            Color.Blue, Color.Green, Color.Orange, Color.Magenta, Color.Cyan,
            Color.Brown, Color.Olive, Color.Purple, Color.Teal, Color.DarkRed
        };

        private readonly List<DrawnMask> _masks = new List<DrawnMask>();

        public DrawnMaskCollection(DrawnMask fullFrameMask)
        {
            Add(fullFrameMask);
        }

        public List<DrawnMask> Masks => _masks;

        public int Count => _masks.Count;

        public DrawnMask this[int index] => _masks[index];

        public void Add(DrawnMask mask)
        {
            mask.No = _masks.Count;
            _masks.Add(mask);
        }

        /// <summary>
        /// A null or unknown mask is ignored; the masks after it move down one place.
        /// </summary>
        public void Remove(DrawnMask mask)
        {
            var index = _masks.IndexOf(mask);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        public void RemoveAt(int index)
        {
            _masks.RemoveAt(index);
            Renumber();
        }

        /// <summary>
        /// Replaces every mask with the masks of the other collection.
        /// </summary>
        public void ReplaceBy(DrawnMaskCollection other)
        {
            _masks.Clear();
            _masks.AddRange(other._masks);
            Renumber();
        }

        /// <summary>
        /// First mask with the name, or null.
        /// </summary>
        public DrawnMask GetByName(string name)
        {
            return _masks.FirstOrDefault(m => m.Name == name);
        }

        public DrawnMask Get(string name)
        {
            return GetByName(name);
        }

        public IEnumerable<DrawnMask> GetActive()
        {
            return _masks.Where(m => m.Active);
        }

        /// <summary>
        /// Union of the active masks; the full-frame mask when none is active.
        /// </summary>
        public FrameMask GetActiveSelection()
        {
            FrameMask result = null;
            foreach (var mask in GetActive())
            {
                result = FrameMask.Or(result, mask);
            }
            return result ?? _masks[0];
        }

        /// <summary>
        /// Colour for the next mask added, taken in turn from a fixed list.
        /// </summary>
        public Color GetNextColor()
        {
            return MaskColors[_masks.Count % MaskColors.Length];
        }

        public Color getNextColor()
        {
            return GetNextColor();
        }

        public IEnumerator<DrawnMask> GetEnumerator()
        {
            return _masks.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void Renumber()
        {
            for (int i = 0; i < _masks.Count; i++)
            {
                _masks[i].No = i;
            }
        }
    }
}
