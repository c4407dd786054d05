/*
 * Holds the display state of a combo box: its items, the selected item, and the visible and
 * enabled flags. Update replaces the items while keeping the selection if it is still among them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.Core.State
{
    public class ComboBoxProps<T>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isEnabled;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private T _current;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IList<T> _list;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isVisible;

        public ComboBoxProps(IEnumerable<T> list)
        {
            var ls = list.ToList();
            List = ls;
            // Starts with the first item selected and enables the box according to whether the
            // list has items.
            Current = ls.FirstOr();
            IsVisible = true;
            IsEnabled = ls.HasAny();
        }

        /// <summary>
        /// Builds a box with no items and no selection; List stays null until it is assigned or
        /// Update is called.
        /// </summary>
        public ComboBoxProps(bool isVisible, bool isEnabled)
        {
            IsVisible = isVisible;
            IsEnabled = isEnabled;
            Current = default;
            List = null;
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => _isEnabled = value;
        }

        public T Current
        {
            get => _current;
            set => _current = value;
        }

        public IList<T> List
        {
            get => _list;
            set => _list = value;
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => _isVisible = value;
        }

        /// <summary>
        /// items must not be null. The box is enabled only when items is non-empty. If Current is
        /// no longer present it moves to the first item, or to default when items is empty: with
        /// Current "B" and new items {"A", "C"}, Current becomes "A".
        /// </summary>
        public void Update(IList<T> items)
        {
            List = items;
            IsEnabled = items.Any();
            if (!items.Contains(Current))
            {
                Current = items.FirstOrDefault();
            }
        }
    }
}
