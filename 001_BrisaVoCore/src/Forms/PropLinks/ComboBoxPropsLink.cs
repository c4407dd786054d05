/*
 * Mirrors a list and a selected item into a ComboBox. Update with a list replaces the items, and
 * Update with an item changes only the selection. A user's choice flows back through
 * SelectedIndexChanged into Selected and then to the SelectedItemChanged callback. RefreshControl
 * detaches that handler while it writes, so changes made from code don't call the callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.Core.Forms.PropLinks
{
	public class ComboBoxPropsLink<T>
	{
		private readonly ComboBox comboBox;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Action<T> selectedItemChanged;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IList<T> list;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isEnabled;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private T selected;

		public Action<T> SelectedItemChanged
		{
			get
			{
				return selectedItemChanged;
			}
			set
			{
				selectedItemChanged = value;
			}
		}

		public IList<T> List
		{
			get
			{
				return list;
			}
		}

		public bool IsEnabled
		{
			get
			{
				return isEnabled;
			}
		}

		public T Selected
		{
			get
			{
				return selected;
			}
			set
			{
				selected = value;
			}
		}

		public ComboBoxPropsLink(ComboBox control)
		{
			comboBox = control;
			// Starts with an empty list, so the combo box is disabled and Selected is default(T).
			Update(new List<T>());
		}

		public void Update(IList<T> newList)
		{
			// Passing the list already held, or one equal to it, does nothing.
			bool unchanged = object.Equals(newList, List);
			if (unchanged)
			{
			}
			else
			{
				list = newList;
				isEnabled = List.IsNotEmpty();
				// The old selection is kept if the new list contains it; otherwise the first item
				// is used, or default(T) for an empty list.
				bool selectionMissing = !List.Contains(Selected);
				if (selectionMissing)
				{
					Selected = List.FirstOrDefault();
				}
				RefreshControl(true);
			}
		}

		public void Update(T current)
		{
			// An item that is not in the list is ignored and the selection stays.
			bool unknownItem = !List.Contains(current);
			if (unknownItem)
			{
			}
			else
			{
				Selected = current;
				RefreshControl(false);
			}
		}

		private void RefreshControl(bool reloadItems)
		{
			comboBox.Enabled = IsEnabled;
			// Detaching the handler first keeps the SelectedItem write below from raising
			// SelectedItemChanged.
			comboBox.SelectedIndexChanged -= new System.EventHandler(ComboBox_SelectedIndexChanged);
			Type itemType = typeof(T);
			bool reload = reloadItems;
			if (reload)
			{
				comboBox.Items.Clear();
				object[] items = List.Select((T item) => (object)item).ToArray();
				comboBox.Items.AddRange(items);
				// DeviceLocation lists get a blank entry at index 0 in the control only. The entry
				// is not in List, and picking it sets Selected to that blank location.
				bool isDeviceLocation = itemType.Name == "DeviceLocation";
				if (isDeviceLocation)
				{
					comboBox.Items.Insert(0, new DeviceLocation(string.Empty));
				}
			}
			comboBox.SelectedItem = Selected;
			comboBox.SelectedIndexChanged += new System.EventHandler(ComboBox_SelectedIndexChanged);
		}

		private void ComboBox_SelectedIndexChanged(object sender, EventArgs args)
		{
			object selectedItem = ((ComboBox)sender).SelectedItem;
			Selected = (T)selectedItem;
			SelectedItemChanged?.Invoke(Selected);
		}
	}
}
