/*
 * Modal picker that lists the network devices found by a scan and preselects the one matching the
 * device's stored port. On closing with OK it copies the picked entry's Port into selectedIP. OK,
 * Enter and a double-click on the list all close it with OK; Cancel and Escape close it without
 * setting selectedIP.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BrisaVo.SDK.Devices;

namespace BrisaVo.Core.Forms
{
	/// <summary>
	/// Lets the user pick one of several network devices found by a scan. The device's current
	/// address is selected at start; selectedIP holds the address picked on OK.
	/// </summary>
	public class NetworkScannerForm : Form
	{
		private readonly List<DeviceLocation> foundDevices;

		/// <summary>
		/// Address of the picked device, without the network prefix of a stored port.
		/// </summary>
		public string selectedIP;

		private ListBox listBoxDevices;

		private Button buttonOK;

		private Button buttonCancel;

		public NetworkScannerForm(IEldedexDevice device, List<DeviceLocation> foundDevices)
		{
			InitializeComponent();
			this.foundDevices = foundDevices;
			foreach (DeviceLocation deviceLocation in foundDevices)
			{
				listBoxDevices.Items.Add(deviceLocation);
			}
			// The stored port carries a network prefix that the found entries lack, so the prefix
			// is removed before matching. With no match, the first entry is selected.
			string currentIp = ((EldedexSettings)device.Settings).Port?.Replace(ConnectionNames.CONST_NET_IP, string.Empty);
			int current = foundDevices.FindIndex(d => d.Port == currentIp);
			listBoxDevices.SelectedIndex = current >= 0 ? current : 0;
		}

		private void NetworkScannerForm_FormClosing(object sender, FormClosingEventArgs args)
		{
			// The list items were added in the same order as foundDevices, so the list index picks
			// the matching entry.
			if (DialogResult == DialogResult.OK && listBoxDevices.SelectedIndex >= 0)
			{
				selectedIP = foundDevices[listBoxDevices.SelectedIndex].Port;
			}
		}

		private void listBoxDevices_DoubleClick(object sender, EventArgs args)
		{
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			listBoxDevices = new System.Windows.Forms.ListBox();
			buttonOK = new System.Windows.Forms.Button();
			buttonCancel = new System.Windows.Forms.Button();
			SuspendLayout();
			listBoxDevices.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			listBoxDevices.Location = new System.Drawing.Point(6, 6);
			listBoxDevices.Name = "listBoxDevices";
			listBoxDevices.Size = new System.Drawing.Size(308, 160);
			listBoxDevices.TabIndex = 0;
			listBoxDevices.DoubleClick += new System.EventHandler(listBoxDevices_DoubleClick);
			buttonOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			buttonOK.Location = new System.Drawing.Point(158, 174);
			buttonOK.Name = "buttonOK";
			buttonOK.Size = new System.Drawing.Size(75, 25);
			buttonOK.TabIndex = 1;
			buttonOK.Text = "OK";
			buttonOK.UseVisualStyleBackColor = true;
			buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			buttonCancel.Location = new System.Drawing.Point(239, 174);
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Size = new System.Drawing.Size(75, 25);
			buttonCancel.TabIndex = 2;
			buttonCancel.Text = "&Cancel";
			buttonCancel.UseVisualStyleBackColor = true;
			AcceptButton = buttonOK;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = buttonCancel;
			ClientSize = new System.Drawing.Size(320, 205);
			base.Controls.Add(listBoxDevices);
			base.Controls.Add(buttonOK);
			base.Controls.Add(buttonCancel);
			MaximizeBox = false;
			MinimizeBox = false;
			base.Name = "NetworkScannerForm";
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Network scanner";
			FormClosing += new System.Windows.Forms.FormClosingEventHandler(NetworkScannerForm_FormClosing);
			ResumeLayout(false);
		}
	}
}
