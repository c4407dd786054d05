/*
 * Edits a device's connection port and batch mode rate and, in dev mode, its calibration, writing
 * into the device's settings object as the user works. The port is held as one string: "COM" plus
 * a number, or the network prefix plus an address. The constructor splits that string into the
 * number box or the address box. The radio handler and the search methods write it back, and
 * FormClosing rebuilds it from the controls when OK closes the form. A device search runs on a
 * worker thread while a modal progress form blocks this dialog; the found list is then read from a
 * shared context object, and when there are several matches a second dialog lets the user pick
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BrisaVo.Core.Configs;
using BrisaVo.Core.Devices;
using BrisaVo.Core.Extensions;
using BrisaVo.Core.ProgressControls;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Exceptions;

namespace BrisaVo.Core.Forms
{
	public partial class PortSettingsForm : Form
	{
		private readonly IEldedexDevice device;

		private readonly IDevicePortFinder serialPortFinder;

		private readonly IDevicePortFinder networkPortFinder;

		private NumericUpDown numCom;

		private Label label1;

		private Label labelCalibration;

		private Button btnCalibration;

		private Button buttonFindDevices;

		private Label label2;

		private TextBox txtBoxBatchModeFps;

		private GroupBox groupBoxPort;

		private GroupBox groupBoxSettings;

		private GroupBox groupBoxCalibration;

		private Button buttonCancel;

		private Button buttonOK;

		private RadioButton radioButtonIpAddress;

		private MaskedTextBox textBoxDeviceNetworkIp;

		private RadioButton radioButtonComDevice;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Loads the device's current port into the controls. Serial ports are stored as "COM"
		/// plus the number, network ports as the SDK's network prefix plus the address; the
		/// controls show them without the prefix.
		/// </summary>
		public PortSettingsForm(IEldedexDevice device)
		{
			InitializeComponent();
			string port;
			// Create(false) is kept as the serial finder and Create(true) as the network finder.
			IDevicePortFinderFactory finderFactory = SdkServiceLocator.DevicePortFinderFactory();
			serialPortFinder = finderFactory.Create(false);
			networkPortFinder = finderFactory.Create(true);
			this.device = device;
			// Read the port before setting the radio buttons. Setting Checked raises
			// radioButton_CheckedChanged, which overwrites the stored port from controls still
			// holding their defaults, so the read port is put back after.
			port = GetPort();
			radioButtonIpAddress.Checked = device.IsNetworkDevice();
			radioButtonComDevice.Checked = !radioButtonIpAddress.Checked;
			SetPort(port);
			bool isComDevice = radioButtonComDevice.Checked;
			// Both radio buttons are now set, so this follows the device's own connection kind.
			if (isComDevice)
			{
				bool parsed;
				int portNumber;
				// Substring(3) drops the "COM" prefix, so "COM12" gives 12; text that is not a
				// number after the prefix falls back to port 1.
				parsed = int.TryParse(port.Substring(3), out portNumber);
				if (parsed)
				{
					// numCom only accepts 1 to 999, the range set in InitializeComponent.
					numCom.Value = (decimal)portNumber;
				}
				else
				{
					numCom.Value = decimal.One;
				}
			}
			else
			{
				textBoxDeviceNetworkIp.Text = port?.Replace(ConnectionNames.CONST_NET_IP, string.Empty);
			}
			// Shows a dash when no calibration is set.
			labelCalibration.Text = (device.Settings.Cal != null) ? device.Settings.Cal.Name : "—";
			txtBoxBatchModeFps.Text = device.Settings.BatchModeFps.ToString();
			// The calibration group, its labels and its button are shown only in dev mode.
			groupBoxCalibration.Visible = EldedexConfig.App.DevMode;
			label1.Visible = EldedexConfig.App.DevMode;
			labelCalibration.Visible = EldedexConfig.App.DevMode;
			btnCalibration.Visible = EldedexConfig.App.DevMode;
		}

		private string GetPort()
		{
			string port = ((EldedexSettings)device.Settings).Port;
			return port;
		}

		private void SetPort(string port)
		{
			((EldedexSettings)device.Settings).Port = port;
		}

		private void btnCalibration_Click(object sender, EventArgs args)
		{
			// Only an OK result copies the three calibration values into the settings; the form is
			// disposed either way.
			ManageCalibrationForm calibrationForm = new ManageCalibrationForm(device, false);
			try
			{
				bool cancelled = calibrationForm.ShowDialog() != DialogResult.OK;
				if (cancelled)
				{
					return;
				}
				device.Settings.BoxCal = calibrationForm.BoxCal;
				device.Settings.Cal = calibrationForm.SensorCal;
				device.Settings.TransformMask = calibrationForm.TransformMask;
			}
			finally
			{
				((IDisposable)calibrationForm)?.Dispose();
			}
		}

		private void buttonFindDevices_Click(object sender, EventArgs args)
		{
			// The button stays disabled while the modal progress dialog blocks this handler, so a
			// second search can't start until the first one ends.
			buttonFindDevices.Enabled = false;
			if (radioButtonComDevice.Checked)
			{
				FindSerialDevices();
			}
			else
			{
				FindNetworkDevices();
			}
			buttonFindDevices.Enabled = true;
		}

		private void FindSerialDevices()
		{
			// Kept so that a refused or cancelled search can put the stored port back.
			string previousPort = GetPort();
			// A serial search is only run for a device that is not on the network; otherwise the
			// user is sent to the IP search.
			if (!device.IsNetworkDevice())
			{
				SerialScanContext context = new SerialScanContext();
				context.owner = this;
				Application.EnableVisualStyles();
				context.progressForm = new ProgressBarForm("Scanning for serial devices...");
				context.foundDevices = null;
				// The scan runs on its own thread and shares its results with this thread through
				// the context object.
				Thread thread = new Thread(context.ScanSerialPorts);
				thread.Start();
				// Blocks until the progress form closes; foundDevices is read only after this
				// returns.
				context.progressForm.ShowDialog();
				if (context.foundDevices == null || context.foundDevices.Count == 0)
				{
					// With nothing found, the port resets to COM1 and the user is asked to enter
					// it by hand.
					MessageBox.Show("Cannot find supported serial devices. Enter the port address manually.", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					numCom.Value = decimal.One;
					SetPort("COM1");
					return;
				}
				if (context.foundDevices.Count == 1)
				{
					// One match is taken without asking. For example, a port of "COM7" sets the
					// box to 7.
					numCom.Value = int.Parse(context.foundDevices[0].Port.Substring(3));
					SetPort(context.foundDevices[0].Port);
					return;
				}
				// With several matches the user picks one; Cancel or no selection restores the
				// previous port.
				SerialPortChecker serialPortChecker = new SerialPortChecker((EldedexSettings)device.Settings, context.foundDevices);
				if (serialPortChecker.ShowDialog() == DialogResult.OK && serialPortChecker.SelectedPort != null)
				{
					numCom.Value = int.Parse(serialPortChecker.SelectedPort.Port.Substring(3));
					SetPort(serialPortChecker.SelectedPort.Port);
				}
				else
				{
					SetPort(previousPort);
				}
				serialPortChecker.Dispose();
			}
			else
			{
				MessageBox.Show("The device is connected over the network. Use the IP address search instead.", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				SetPort(previousPort);
			}
		}

		private void FindNetworkDevices()
		{
			string previousPort = GetPort();
			if (device.IsNetworkDevice())
			{
				NetworkScanContext context = new NetworkScanContext();
				context.owner = this;
				Application.EnableVisualStyles();
				// Cleared so the box shows nothing while the scan runs; the zero-result case
				// refills it from the old port.
				textBoxDeviceNetworkIp.Text = string.Empty;
				// The list starts empty before the thread starts, so Count is safe to read even if
				// nothing is added.
				context.foundDevices = new List<DeviceLocation>();
				context.progressForm = new ProgressBarForm("Scanning for network devices...");
				// Marquee style makes the bar cycle without showing progress values.
				context.progressForm.progressBar.Style = ProgressBarStyle.Marquee;
				Thread thread = new Thread(context.ScanNetwork);
				thread.Start();
				context.progressForm.ShowDialog();
				switch (context.foundDevices.Count)
				{
				case 0:
					textBoxDeviceNetworkIp.Text = previousPort.Replace(ConnectionNames.CONST_NET_IP, string.Empty);
					MessageBox.Show("Cannot find supported network devices. Enter the IP address manually.", "Network scanner", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					break;
				case 1:
				{
					DeviceLocation deviceLocation = context.foundDevices.First();
					textBoxDeviceNetworkIp.Text = deviceLocation.Port;
					// The box shows the bare address; the stored port carries the network prefix.
					SetPort(ConnectionNames.CONST_NET_IP + deviceLocation.Port);
					break;
				}
				default:
				{
					NetworkScannerForm networkScannerForm = new NetworkScannerForm(device, context.foundDevices);
					try
					{
						if (networkScannerForm.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(networkScannerForm.selectedIP))
						{
							SetPort(ConnectionNames.CONST_NET_IP + networkScannerForm.selectedIP);
						}
						else
						{
							SetPort(previousPort);
						}
						// Refreshes the box from whatever port was stored, without the network
						// prefix.
						textBoxDeviceNetworkIp.Text = GetPort().Replace(ConnectionNames.CONST_NET_IP, string.Empty);
					}
					finally
					{
						((IDisposable)networkScannerForm)?.Dispose();
					}
					break;
				}
				}
			}
			else
			{
				MessageBox.Show("The device is connected to a serial port. Use the COM port search instead.", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				SetPort(previousPort);
			}
		}

		private void PortSettingsForm_FormClosing(object sender, FormClosingEventArgs args)
		{
			// Validation and port writes run only when OK closed the form; Cancel closes it
			// without checks.
			bool notAccepted = DialogResult != DialogResult.OK;
			if (!notAccepted)
			{
				bool invalidRate = !int.TryParse(txtBoxBatchModeFps.Text, out int batchModeFps);
				if (invalidRate)
				{
					MessageBox.Show("A positive integer is required for the batch mode sample interval!");
					// Cancelling the close keeps the dialog open so the rate can be corrected.
					args.Cancel = true;
				}
				else
				{
					try
					{
						// The settings setter can reject the value by throwing
						// EldedexSerializationException, and that also keeps the dialog open.
						device.Settings.BatchModeFps = batchModeFps;
					}
					catch (EldedexSerializationException)
					{
						MessageBox.Show("A positive integer is required for the batch mode sample interval!");
						args.Cancel = true;
						return;
					}
					// The stored port is rebuilt only when the chosen radio matches the device's
					// connection kind. For example, numCom at 5 gives "COM5".
					bool isSerialPort = numCom.Text.Length > 0 && !device.IsNetworkDevice();
					if (isSerialPort)
					{
						bool comSelected = radioButtonComDevice.Checked;
						if (comSelected)
						{
							SetPort("COM" + numCom.Value);
						}
					}
					else
					{
						bool isNetworkDevice = device.IsNetworkDevice();
						if (isNetworkDevice)
						{
							bool ipSelected = radioButtonIpAddress.Checked;
							if (ipSelected)
							{
								SetPort(ConnectionNames.CONST_NET_IP + textBoxDeviceNetworkIp.Text);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Both radio buttons share this handler. Only the control for the chosen kind is enabled,
		/// and the stored port is rebuilt from that control.
		/// </summary>
		private void radioButton_CheckedChanged(object sender, EventArgs args)
		{
			numCom.Enabled = radioButtonComDevice.Checked;
			textBoxDeviceNetworkIp.Enabled = radioButtonIpAddress.Checked;
			SetPort(radioButtonComDevice.Checked ? ("COM" + numCom.Value) : (ConnectionNames.CONST_NET_IP + textBoxDeviceNetworkIp.Text));
		}

		protected override void Dispose(bool disposing)
		{
			bool disposeComponents = disposing && components != null;
			if (disposeComponents)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Besides layout, this wires the click handlers, both radio buttons and FormClosing. It
		/// also gives OK and Cancel their DialogResult values, so either button closes the form
		/// through FormClosing.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(PortSettingsForm));
			numCom = new System.Windows.Forms.NumericUpDown();
			label1 = new System.Windows.Forms.Label();
			labelCalibration = new System.Windows.Forms.Label();
			btnCalibration = new System.Windows.Forms.Button();
			buttonFindDevices = new System.Windows.Forms.Button();
			label2 = new System.Windows.Forms.Label();
			txtBoxBatchModeFps = new System.Windows.Forms.TextBox();
			groupBoxPort = new System.Windows.Forms.GroupBox();
			textBoxDeviceNetworkIp = new System.Windows.Forms.MaskedTextBox();
			radioButtonComDevice = new System.Windows.Forms.RadioButton();
			radioButtonIpAddress = new System.Windows.Forms.RadioButton();
			groupBoxSettings = new System.Windows.Forms.GroupBox();
			groupBoxCalibration = new System.Windows.Forms.GroupBox();
			buttonCancel = new System.Windows.Forms.Button();
			buttonOK = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)numCom).BeginInit();
			groupBoxPort.SuspendLayout();
			groupBoxSettings.SuspendLayout();
			groupBoxCalibration.SuspendLayout();
			SuspendLayout();
			numCom.Location = new System.Drawing.Point(138, 16);
			numCom.Maximum = new decimal(new int[4]
			{
				999,
				0,
				0,
				0
			});
			numCom.Minimum = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			numCom.Name = "numCom";
			numCom.Size = new System.Drawing.Size(40, 20);
			numCom.TabIndex = 1;
			numCom.Value = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(8, 25);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(59, 13);
			label1.TabIndex = 2;
			label1.Text = "Calibration:";
			labelCalibration.AutoSize = true;
			labelCalibration.Font = new System.Drawing.Font("Microsoft Sans Serif", 10f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			labelCalibration.Location = new System.Drawing.Point(70, 23);
			labelCalibration.Name = "labelCalibration";
			labelCalibration.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
			labelCalibration.Size = new System.Drawing.Size(57, 17);
			labelCalibration.TabIndex = 3;
			labelCalibration.Text = "label2";
			btnCalibration.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			btnCalibration.Location = new System.Drawing.Point(114, 217);
			btnCalibration.Name = "btnCalibration";
			btnCalibration.Size = new System.Drawing.Size(118, 25);
			btnCalibration.TabIndex = 4;
			btnCalibration.Text = "Calibration settings...";
			btnCalibration.UseVisualStyleBackColor = true;
			btnCalibration.Click += new System.EventHandler(btnCalibration_Click);
			buttonFindDevices.Location = new System.Drawing.Point(118, 68);
			buttonFindDevices.Name = "buttonFindDevices";
			buttonFindDevices.Size = new System.Drawing.Size(118, 26);
			buttonFindDevices.TabIndex = 5;
			buttonFindDevices.Text = "Find devices";
			buttonFindDevices.UseVisualStyleBackColor = true;
			buttonFindDevices.Click += new System.EventHandler(buttonFindDevices_Click);
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(7, 19);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(100, 13);
			label2.TabIndex = 8;
			label2.Text = "Batch mode rate";
			txtBoxBatchModeFps.Location = new System.Drawing.Point(110, 16);
			txtBoxBatchModeFps.Name = "txtBoxBatchModeFps";
			txtBoxBatchModeFps.Size = new System.Drawing.Size(113, 20);
			txtBoxBatchModeFps.TabIndex = 9;
			groupBoxPort.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			groupBoxPort.Controls.Add(textBoxDeviceNetworkIp);
			groupBoxPort.Controls.Add(radioButtonComDevice);
			groupBoxPort.Controls.Add(numCom);
			groupBoxPort.Controls.Add(buttonFindDevices);
			groupBoxPort.Controls.Add(radioButtonIpAddress);
			groupBoxPort.Location = new System.Drawing.Point(6, -2);
			groupBoxPort.Name = "groupBoxPort";
			groupBoxPort.Size = new System.Drawing.Size(388, 101);
			groupBoxPort.TabIndex = 14;
			groupBoxPort.TabStop = false;
			textBoxDeviceNetworkIp.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			textBoxDeviceNetworkIp.Location = new System.Drawing.Point(99, 42);
			textBoxDeviceNetworkIp.Name = "textBoxDeviceNetworkIp";
			textBoxDeviceNetworkIp.Size = new System.Drawing.Size(280, 20);
			textBoxDeviceNetworkIp.TabIndex = 16;
			radioButtonComDevice.AutoSize = true;
			radioButtonComDevice.Location = new System.Drawing.Point(13, 16);
			radioButtonComDevice.Name = "radioButtonComDevice";
			radioButtonComDevice.Size = new System.Drawing.Size(117, 17);
			radioButtonComDevice.TabIndex = 12;
			radioButtonComDevice.TabStop = true;
			radioButtonComDevice.Text = "Com port number:";
			radioButtonComDevice.UseVisualStyleBackColor = true;
			radioButtonComDevice.CheckedChanged += new System.EventHandler(radioButton_CheckedChanged);
			radioButtonIpAddress.AutoSize = true;
			radioButtonIpAddress.Location = new System.Drawing.Point(13, 43);
			radioButtonIpAddress.Name = "radioButtonIpAddress";
			radioButtonIpAddress.Size = new System.Drawing.Size(79, 17);
			radioButtonIpAddress.TabIndex = 17;
			radioButtonIpAddress.TabStop = true;
			radioButtonIpAddress.Text = "IP address:";
			radioButtonIpAddress.UseVisualStyleBackColor = true;
			radioButtonIpAddress.CheckedChanged += new System.EventHandler(radioButton_CheckedChanged);
			groupBoxSettings.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			groupBoxSettings.Controls.Add(label2);
			groupBoxSettings.Controls.Add(txtBoxBatchModeFps);
			groupBoxSettings.Location = new System.Drawing.Point(6, 105);
			groupBoxSettings.Name = "groupBoxSettings";
			groupBoxSettings.Size = new System.Drawing.Size(388, 45);
			groupBoxSettings.TabIndex = 15;
			groupBoxSettings.TabStop = false;
			groupBoxCalibration.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			groupBoxCalibration.Controls.Add(label1);
			groupBoxCalibration.Controls.Add(labelCalibration);
			groupBoxCalibration.Location = new System.Drawing.Point(6, 156);
			groupBoxCalibration.Name = "groupBoxCalibration";
			groupBoxCalibration.Size = new System.Drawing.Size(388, 55);
			groupBoxCalibration.TabIndex = 16;
			groupBoxCalibration.TabStop = false;
			buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			buttonCancel.Location = new System.Drawing.Point(319, 217);
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Size = new System.Drawing.Size(75, 25);
			buttonCancel.TabIndex = 20;
			buttonCancel.Text = "&Cancel";
			buttonCancel.UseVisualStyleBackColor = true;
			buttonOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			buttonOK.Location = new System.Drawing.Point(238, 217);
			buttonOK.Name = "buttonOK";
			buttonOK.Size = new System.Drawing.Size(75, 25);
			buttonOK.TabIndex = 21;
			buttonOK.Text = "OK";
			buttonOK.UseVisualStyleBackColor = true;
			AcceptButton = buttonOK;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			CancelButton = buttonCancel;
			ClientSize = new System.Drawing.Size(400, 248);
			base.Controls.Add(buttonCancel);
			base.Controls.Add(buttonOK);
			base.Controls.Add(btnCalibration);
			base.Controls.Add(groupBoxSettings);
			base.Controls.Add(groupBoxCalibration);
			base.Controls.Add(groupBoxPort);
			Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
			MaximizeBox = false;
			MinimizeBox = false;
			MinimumSize = new System.Drawing.Size(403, 216);
			base.Name = "PortSettingsForm";
			base.Padding = new System.Windows.Forms.Padding(3);
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Port settings";
			FormClosing += new System.Windows.Forms.FormClosingEventHandler(PortSettingsForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)numCom).EndInit();
			groupBoxPort.ResumeLayout(false);
			groupBoxPort.PerformLayout();
			groupBoxSettings.ResumeLayout(false);
			groupBoxSettings.PerformLayout();
			groupBoxCalibration.ResumeLayout(false);
			groupBoxCalibration.PerformLayout();
			ResumeLayout(false);
		}

		private sealed partial class SerialScanContext
		{
			/// <summary>
			/// The scan result. It is null at start, and both null and an empty list are treated as
			/// nothing found.
			/// </summary>
			public List<DeviceLocation> foundDevices;

			/// <summary>
			/// The modal form that FindSerialDevices waits on while the scan runs.
			/// </summary>
			public ProgressBarForm progressForm;

			/// <summary>
			/// The dialog that started the scan.
			/// </summary>
			public PortSettingsForm owner;

			public Action closeProgress;
		}

		private sealed partial class NetworkScanContext
		{
			/// <summary>
			/// It starts as an empty list, so the count check after the scan never sees null.
			/// </summary>
			public List<DeviceLocation> foundDevices;

			public ProgressBarForm progressForm;

			public PortSettingsForm owner;

			public Action closeProgress;
		}
	}
}
