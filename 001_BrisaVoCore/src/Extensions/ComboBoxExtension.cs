/*
 * Refills a ComboBox or ToolStripComboBox with strings while keeping the previous selected index
 * where it still fits.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BrisaVo.Core.Extensions
{
	public static class ComboBoxExtension
	{
		public static void ResetItems(this ComboBox comboBox, IEnumerable<string> items, bool selectFirstItemByDefault = true)
		{
			ResetItems(comboBox, items.ToArray(), selectFirstItemByDefault);
		}

		public static void ResetItems(this ComboBox comboBox, string[] items, bool selectFirstItemByDefault = true)
		{
			// Returns early when both the old and new lists are empty, so nothing is cleared or
			// selected.
			if (comboBox.Items.Count == 0 && items.Length == 0)
			{
				return;
			}
			// The index is read before Clear, because clearing drops the current selection.
			var index = comboBox.SelectedIndex;
			comboBox.Items.Clear();
			comboBox.Items.AddRange(items.Select(item => (object)item).ToArray());

			if (comboBox.Items.Count == 0)
			{
				return;
			}
			// For example, index 3 with two new items falls back to 0, or is left with no
			// selection when selectFirstItemByDefault is false.
			if (index < 0 || index >= comboBox.Items.Count)
			{
				if (selectFirstItemByDefault)
				{
					index = 0;
				}
				else
				{
					return;
				}
			}

			comboBox.SelectedIndex = index;
		}

		public static void ResetItems(this ToolStripComboBox comboBox, string[] items, bool selectFirstItemByDefault = true)
		{
			if (comboBox.Items.Count == 0 && items.Length == 0)
			{
				return;
			}
			var index = comboBox.SelectedIndex;
			comboBox.Items.Clear();
			comboBox.Items.AddRange(items.Select(item => (object)item).ToArray());

			if (comboBox.Items.Count == 0)
			{
				return;
			}
			if (index < 0 || index >= comboBox.Items.Count)
			{
				if (selectFirstItemByDefault)
				{
					index = 0;
				}
				else
				{
					return;
				}
			}

			comboBox.SelectedIndex = index;
		}
	}
}
