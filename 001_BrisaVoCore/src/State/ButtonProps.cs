/*
 * Holds the visible, enabled and checked flags of a button; the constructor sets only visibility
 * and leaves the other two false.
 */
namespace BrisaVo.Core.State
{
    public struct ButtonProps
    {
        public ButtonProps(bool isVisible)
        {
            IsVisible = isVisible;
            IsEnabled = false;
            IsChecked = false;
        }
        public bool IsVisible { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsChecked { get; set; }
    }
}
