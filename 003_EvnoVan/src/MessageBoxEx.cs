using System.Windows;

namespace EvnoVan
{
	/// <summary>
	/// Message boxes of the utility; with an owner the box belongs to that window.
	/// </summary>
	public static class MessageBoxEx
	{
		public static MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon)
		{
			return owner == null
				? MessageBox.Show(text, caption, button, icon)
				: MessageBox.Show(owner, text, caption, button, icon);
		}

		public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon)
		{
			return MessageBox.Show(text, caption, button, icon);
		}
	}
}
