/*
 * Holds one combo box's visibility, enabled flag, current item and item list as a value type; the
 * constructor leaves Current and List null.
 */
using System.Collections.Generic;

namespace BrisaVo.Core.State
{
    internal struct ComboBoxProps
    {
        public ComboBoxProps(bool isVisible, bool isEnabled)
        {
            IsVisible = isVisible;
            IsEnabled = isEnabled;
            Current = default(string);
            List = default(IEnumerable<string>);
        }

        public bool IsEnabled { get; set; }

        public string Current { get; set; }

        public IEnumerable<string> List { get; set; }

        public bool IsVisible { get; set; }
    }
}
