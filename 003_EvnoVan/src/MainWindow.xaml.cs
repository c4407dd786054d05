/*
 * Runs a pressure-plate diagnostic session from a WPF window. A device driver file (*.mxd) is
 * loaded and paired with a connected device by serial number and port, either from command-line
 * values when the window loads or from a file dialog. Start records a short diagnostic session and
 * then a user session. During it, thread-pool timers walk the user through numbered foot positions
 * with a ten-second countdown, optional spoken prompts and a live centre-of-pressure marker, while
 * webcam frames, when video is on, go to a temporary AVI file. Afterwards the diagnostic data is
 * checked for early pressure and the session, video, driver and log are zipped for upload; shared
 * fields like _imgNum, _progress, _isRunning and _isPreviewing link handlers, timer callbacks and
 * the camera event, so off-thread UI work goes through the Dispatcher.
 */
using BrisaVo.Core.Devices;
using BrisaVo.Core.FrameStats;
using BrisaVo.Core.Formula.Cog;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Models;
using BrisaVo.Core.Painters;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.State;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Extensions;
using EvnoVan.FTP;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Speech.Synthesis;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TouchlessLib;
using Logger = BrisaVo.SDK.Tools.Logger;
using MessageBox = System.Windows.MessageBox;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace EvnoVan
{
	public partial class MainWindow
	{
		/// <summary>
		/// Upper bound for _imgNum during a session: index 0 is the lead-in, 1 to 12 are shown
		/// positions with captions from _caps, 13 is the closing interval announced as completed,
		/// and the step that raises _imgNum to 14 ends the recording.
		/// </summary>
		private const int MAX_POSITION_NUMBERS = 13;
		/// <summary>
		/// Seconds in each position's countdown: _progress starts here, onElapsed lowers it once
		/// per second, and the first _timer period is 1000 * 10 = 10000 ms.
		/// </summary>
		private const int MAX_COUNTER_STEPS = 10;

		#region Private Fields

		/// <summary>
		/// Names shown in cbCamera; bindComboBox puts "Video Off" at index 0, so camera names start
		/// at index 1 and a count of 2 or more means at least one camera exists.
		/// </summary>
		private List<string> CameraList { get; set; }

		/// <summary>
		/// Created anew on every Start; onCallBack compares a captured reference with this field to
		/// tell whether a newer session replaced the one it was timing.
		/// </summary>
		private SessionPlayer _sessionPlayer;
		/// <summary>
		/// Settings of the loaded driver; Port is written from the paired device, and BatchModeFps
		/// is raised to 20 for the user session and restored from _originalFps afterwards.
		/// </summary>
		private EldedexSettings _deviceParameters;
		private IEldedexDevice _device;
		private ISessionData _session;
		/// <summary>
		/// Data of the short recording made before the user session; applyQuickFix reads its first
		/// frames to look for pressure at the very start.
		/// </summary>
		private ISessionData _diagnostic;
		/// <summary>
		/// Current position index: -1 before the first session, 0 to 14 while one runs, and -2
		/// after stopRecording, so any negative value tells pending timer callbacks to stop or
		/// return.
		/// </summary>
		private int _imgNum = -1;
		private string _fileName;
		/// <summary>
		/// Set only from the upload result in saveToDiskAndSubmit; while it is false, save runs
		/// again and closing the window offers to save.
		/// </summary>
		private bool _isSaved;
		/// <summary>
		/// _timer fires onCallBack once per position and _timerProgress ticks onElapsed every
		/// second for the countdown; both callbacks run on thread-pool threads.
		/// </summary>
		private Timer _timer;
		private Timer _timerProgress;
		/// <summary>
		/// Seconds left in the current countdown, written from timer threads and the UI thread;
		/// applyQuickFix also uses it, right after stopRecording has reset it to 10.
		/// </summary>
		private int _progress;
		private const string IMG_PATH = @"Images";
		private readonly BitmapImage _boardInitialBitmap = new BitmapImage();
		private readonly BitmapImage _blankImage = new BitmapImage();
		private bool _isRunning;
		/// <summary>
		/// True while "Video Off" is selected; recording, preview buttons and the focus hint in the
		/// instructions all follow it.
		/// </summary>
		private bool _isVideoOff;
		/// <summary>
		/// Camera manager; stopCamera disposes it and creates a new one, so code re-reads this
		/// field instead of keeping a copy.
		/// </summary>
		private TouchlessMgr _tm;
		private Camera _cam;
		private const int FRAMERATE = 15;
		/// <summary>
		/// Cleared at Start so the first frame captured while running creates the AVI stream; later
		/// frames are appended to _vs.
		/// </summary>
		private bool _isAviStreamCreated;
		private AviFile.AviManager _aviMgr;
		/// <summary>
		/// Last frame from the camera event; being static, it is shared by every window instance.
		/// </summary>
		private static System.Drawing.Image _latestFrame;
		private AviFile.VideoStream _vs;
		private AviFile.Avi.AVICOMPRESSOPTIONS_CLASS _opts;
		/// <summary>
		/// Random file in the temp folder, renewed on each Start; saveToDiskAndSubmit copies it
		/// next to the session and deletes it, and tempAviFileCleanup deletes it otherwise.
		/// </summary>
		private string _aviFileName;
		/// <summary>
		/// Instruction texts indexed by _imgNum: entry 0 is shown while idle and, with its opening
		/// words replaced, during the lead-in; entries 1 to 12 follow a "Position N" line.
		/// </summary>
		private readonly string[] _caps = { "Click \"Start\" and follow the instructions.\n" +
		                               "Make sure you are not standing on the plate.",

		    "Stand in the first position, and maintain your center of gravity between the feet.",
			"Stand in the next position, and maintain your center of gravity between the feet.",
			"Stand in the next position, and maintain your center of gravity between the feet.",
			"Stand in the next position, and maintain your center of gravity between the feet.",
			"Stand in the next position, and maintain your center of gravity between the feet.",
			"Stand in the next position, and maintain your center of gravity between the feet.",
			"Stand in the next position, and maintain your center of gravity between the feet.",
			"Stand in the next position, and maintain your center of gravity between the feet.",
			"Stand in the next position, and maintain your center of gravity between the feet.",
			"Stand in the next position, and maintain your center of gravity between the feet.",
			"Stand in the next position, and maintain your center of gravity between the feet.",
			"Stand in the next position, and maintain your center of gravity between the feet." };

		private string _selectedCamera;
		private bool _isPreviewing;
		/// <summary>
		/// Base offsets for the footprint marker; moveFootPrint adds its per-position shifts to
		/// them, and Window_Loaded sets both to 0.
		/// </summary>
		private double _initialX;
		private double _initialY;
		/// <summary>
		/// Result of SetupVoicePrompt in the constructor; countdown prompts are spoken only when it
		/// is true.
		/// </summary>
		private readonly bool _isVoicePromptAvailable;

		#endregion Private Fields

		/// <summary>
		/// Guards OnStateChanged while it toggles WindowState, since each assignment raises
		/// OnStateChanged again.
		/// </summary>
		private bool _mIsDuringMaximizing;
		private readonly string _deviceFileName;
		private readonly string _outputFileName;
		private readonly string _cmdSerialNumber;
		private readonly string _cmdDevicePort;
		private readonly bool _cmdIgnoreSnCheck;
		/// <summary>
		/// True when any of the five command-line values is non-empty; it selects loading the
		/// driver at startup and saving to the output folder without a dialog.
		/// </summary>
		private readonly bool _parametersSupplied;

		public SpeechSynthesizer Synth { get; set; }

		/// <summary>
		/// Reads the command-line values, loads the two fixed bitmaps, creates the camera manager
		/// and fills the camera list; the device itself is loaded later in Window_Loaded or through
		/// the file dialog.
		/// </summary>
		public MainWindow(App.Parameters parameters)
		{
			_deviceFileName = parameters.ParDictionary["dfn"];
			_outputFileName = parameters.ParDictionary["ofn"];
			_cmdSerialNumber = parameters.ParDictionary["sn"];
			_cmdDevicePort = parameters.ParDictionary["pn"];
			// Only the value "1", after trimming spaces, turns on ignoring the serial-number
			// check; "0", "yes" or an empty value leave it off.
			_cmdIgnoreSnCheck = parameters.ParDictionary["isc"].Trim().Equals("1");
			// Example: only dfn given as "Plate_1234.mxd" gives a length sum of 14, which is above
			// 0, so parameters count as supplied.
			_parametersSupplied = (parameters.ParDictionary["dfn"].Length + parameters.ParDictionary["ofn"].Length + parameters.ParDictionary["sn"].Length + parameters.ParDictionary["pn"].Length + parameters.ParDictionary["isc"].Length) > 0;
			DataContext = this;
			InitializeComponent();

			if (!_parametersSupplied || _deviceFileName.Length == 0)
			{
				txtInstructions.Text = "Click the \"Select Device\" button to select device driver (*.mxd file).";
			}

			lblVersion.Content = Config.App.BuildVersion;

			#region Bitmaps

			_boardInitialBitmap.BeginInit();
			_boardInitialBitmap.UriSource = new Uri(IMG_PATH + @"\Balance_Board0.png", UriKind.RelativeOrAbsolute);
			_boardInitialBitmap.EndInit();
			_blankImage.BeginInit();
			_blankImage.UriSource = new Uri(IMG_PATH + @"\BlackBack.png", UriKind.RelativeOrAbsolute);
			_blankImage.EndInit();

			#endregion

			// The manager is created here; if that throws with a non-empty message, the error is
			// logged, the log upload is offered and the process exits.
			if (_tm == null)
			{
				try
				{
					_tm = new TouchlessMgr();
				}
				catch (Exception ex)
				{
					if (ex.Message.Length > 0)
					{
						Logger.Error(ex);
						sendLogViaFtp();
						Environment.Exit(0);
					}
				}
			}
			else
			{
				Environment.Exit(0);
			}

			// The first camera becomes the selection; bindComboBox below then inserts "Video Off"
			// in front of the names.
			if (_tm != null && _tm.Cameras.Count > 0)
			{
				_selectedCamera = _tm.Cameras[0].ToString();
				CameraList = new List<string>();
				foreach (Camera cam in _tm.Cameras) { CameraList.Add(cam.ToString()); }
				cbCamera.SelectedItem = _selectedCamera;
			}

			btnCameraSetts.Visibility = Visibility.Hidden;

			// Identity marks the webcam image as untransformed; renderVideo applies its flip only
			// while this holds, and turnOffVideo restores it.
			imgWebCam.RenderTransform = Transform.Identity;
			bindComboBox(cbCamera);

			imgWebCam.Source = _blankImage;

			centerOnScreen();
			_isVoicePromptAvailable = ExtensionMethods.SetupVoicePrompt(chkVoicePrompt, this);
		}

		/// <summary>
		/// Example: a working area of 1920 x 1040 and a 1000 x 700 window give Left = 460 and Top =
		/// 170.
		/// </summary>
		private void centerOnScreen()
		{
			var screen = ExtensionMethods.GetScreen(this);
			Left = screen.WorkingArea.Width / 2d - Width / 2d;
			Top = screen.WorkingArea.Height / 2d - Height / 2d;
		}

		/// <summary>
		/// Inserts at index 0 on every call, so callers rebuild CameraList first to avoid a second
		/// "Video Off"; with no cameras the list holds only that entry, which is then selected.
		/// </summary>
		private void bindComboBox(Selector comboBoxName)
		{
			if (CameraList == null) { CameraList = new List<string>(); }
			CameraList.Insert(0, "Video Off");
			if (CameraList.Count != 0)
			{
				comboBoxName.ItemsSource = CameraList;
			}
			if (CameraList.Count == 1) { comboBoxName.SelectedIndex = 0; }
		}

		/// <summary>
		/// Switches to a new driver: stops any preview, drops the current device and its labels,
		/// then loads the chosen file and, when a camera is selected, starts the preview again.
		/// </summary>
		private void btnOFD_Click(object sender, RoutedEventArgs e)
		{
			if (_isPreviewing) { switchPreview(); }
			if (_device != null)
			{
				setButtons(CurrentState.Initial);

				txtDeviceInfo.Text = "";
				txtDeviceInfo2.Text = "";
				_device = null;
			}

			Dispatcher?.BeginInvoke(new Action(() => { grdWaitOverlay.Visibility = Visibility.Visible; }));
			using (var ofDialog = new System.Windows.Forms.OpenFileDialog())
			{
				ofDialog.Title = "Select device driver file *.mxd";
				ofDialog.DefaultExt = ".mxd";
				ofDialog.Filter = "BrisaVo Device (*.mxd)|*.mxd";

				if (ofDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					_fileName = ofDialog.FileName;
					try
					{
						var isSuccess = loadDevice();
						if (isSuccess)
						{
							txtDeviceInfo.Text = "Device: " + Path.GetFileNameWithoutExtension(_fileName);
							Dispatcher?.Invoke(() => { txtDeviceInfo2.Text = "Communication port: " + _deviceParameters.Port; });
							setButtons(CurrentState.Loaded);
							// _caps[0] begins with "Click", never with the focus hint, so the
							// choice rests on _isVideoOff alone: with video on the hint is put in
							// front of the caption. The same expression recurs wherever the idle
							// instructions are restored.
							txtInstructions.Text = _isVideoOff && !_caps[0].StartsWith("Focus your camera on the balance plate.") ? _caps[0] : "Focus your camera on the balance plate.\n" + _caps[0];
							// A count of 2 or more means at least one real camera besides "Video
							// Off".
							if (!_isVideoOff && CameraList.Count >= 2 && !_isPreviewing)
							{
								switchPreview();
							}
						}
					}
					catch (Exception ex)
					{
						Logger.Error(ex);
						sendLogViaFtp();
					}
				}
			}
			Dispatcher?.BeginInvoke(new Action(() => { grdWaitOverlay.Visibility = Visibility.Hidden; }));
		}

		/// <summary>
		/// Returns false after a warning only when the check is not ignored, a serial number was
		/// given on the command line and it differs from the one read from the driver file name; an
		/// empty command-line serial always passes.
		/// </summary>
		private bool checkInputParameters()
		{
			if (!_cmdIgnoreSnCheck && (_cmdSerialNumber.Length > 0) && (getSerialNumberFromFileName(_fileName) != _cmdSerialNumber))
			{
				MessageBoxEx.Show(this,
					"Device driver might be incompatible with current device",
					"Warning!",
					MessageBoxButton.OK,
					MessageBoxImage.Warning);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Takes the first run of 3 to 5 digits in the file name and normalises it to four
		/// characters: "Plate_123.mxd" gives "0123", "Plate_1234.mxd" gives "1234",
		/// "Plate_12345.mxd" gives "2345". A longer run is cut by the greedy match, so "1234567"
		/// yields "12345" and then "2345"; a null name or one without three adjacent digits gives
		/// an empty string.
		/// </summary>
		private string getSerialNumberFromFileName(string fileName)
		{
			var regex = new Regex(@"(\d{3,5})", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

			var shortFileName = fileName != null ? Path.GetFileName(fileName) : string.Empty;
			var matchResults = regex.Matches(shortFileName);

			var serialNumberFromFn = string.Empty;
			if (matchResults.Count > 0)
			{
				if (matchResults[0].Length == 3) { serialNumberFromFn = @"0" + matchResults[0]; }
				if (matchResults[0].Length == 4) { serialNumberFromFn = matchResults[0].ToString(); }
				if (matchResults[0].Length == 5) { serialNumberFromFn = matchResults[0].ToString().Substring(1, 4); }
			}

			return serialNumberFromFn;
		}

		/// <exception cref="WarningException"></exception>
		private DeviceLocation pairMxdFileAndDevice()
		{
			// The command-line serial number takes precedence over the one derived from the driver
			// file name.
			string snProspect = _cmdSerialNumber.IsNotEmpty() ? _cmdSerialNumber : getSerialNumberFromFileName(_fileName);

			var devices = new DeviceLocalPortFinder().Find().ToList();

			var serialNumbers = devices.Select(deviceLocation => deviceLocation.SerialNumber.ToString()).ToList();
			// Every device whose serial reads as empty causes ten further scans, each replacing
			// devices; the serial list from the first scan is not rebuilt, so the number of
			// rescans is fixed by that scan.
			foreach (var serialNumber in serialNumbers)
			{
				const int retries = 10;
				for (var counter = 0; counter < retries; counter++)
				{
					if (serialNumber.IsEmpty())
					{
						devices = new DeviceLocalPortFinder().Find().ToList();
					}
				}
			}

			// A command-line port narrows the search to devices on that port, so a matching serial
			// on another port is ignored.
			if (_cmdDevicePort.IsNotEmpty())
			{
				devices = devices.Where(x => x.Port == _cmdDevicePort).ToList();
			}

			// Example: port COM5 given and no device there produces "There is no device on COM5.";
			// without a port the generic message is used.
			if (devices.IsEmpty())
			{
				if (_cmdDevicePort.IsNotEmpty()) { throw new WarningException(string.Format("There is no device on {0}.", _cmdDevicePort)); }
				throw new WarningException("No properly configured BrisaVo device found.\nPlease connect properly configured BrisaVo device.");
			}

			// An exact serial match wins; otherwise the first device is taken only when the check
			// is ignored, and any other case throws the same warning as an empty list.
			var result = devices.FirstOrDefault(x => x.SerialNumber.ToString() == snProspect);
			if (result != null)
			{
				return result;
			}

			if (_cmdIgnoreSnCheck)
			{
				result = devices.First();
			}
			else
			{
				throw new WarningException("No properly configured BrisaVo device found.\nPlease connect properly configured BrisaVo device.");
			}

			return result;
		}

		/// <summary>
		/// Stores the paired port in the driver settings, where the port label and the no-response
		/// message in btnStart_Click read it.
		/// </summary>
		private void processPortAndSerial(string loadedPort)
		{
			_deviceParameters.Port = loadedPort;
			Dispatcher?.Invoke(() => { txtDeviceInfo2.Text = "Communication port: " + _deviceParameters.Port; });
			setButtons(CurrentState.Loaded);
		}

		/// <summary>
		/// Loads the driver, forces batch reading, pairs it with a connected device and logs the
		/// result. Returns false after a warning when pairing throws a WarningException, and after
		/// a port-in-use message for any other error. It is called again after a failed Start and
		/// after a successful upload to rebuild the device.
		/// </summary>
		private bool loadDevice()
		{
			try
			{
				_device = new MxdFileLoader().Load<IEldedexDevice>(_fileName);
				// Settings are read only from a BrisaVoReader device; any other device type
				// leaves the previously loaded parameters in place.
				if (_device.GetType() == typeof(BrisaVoReader))
				{
					_deviceParameters = ((BrisaVoReader)_device).Settings;
				}
				// Batch mode is forced whatever the driver says, and the batch rate is kept so it
				// can be restored after btnStart_Click raises it to 20.
				_deviceParameters.ReadingMode = EldedexReadingMode.Batch;
				_originalFps = _deviceParameters.BatchModeFps;

				// Pairing runs after the settings are read so processPortAndSerial can write the
				// found port into them.
				var deviceLocation = pairMxdFileAndDevice();
				processPortAndSerial(deviceLocation.Port);

				var diagVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
				Logger.Debug("BrisaVo device loaded...\r\nSerial #: " + deviceLocation.SerialNumber + "\r\nPort: " + deviceLocation.Port + "\r\nFirmware version: " + deviceLocation.FirmwareVersion + "\r\nDiagnostics Utility version: " + diagVersion);
			}
			catch (WarningException w)
			{
				MessageBoxEx.Show(this, w.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
				setButtons(CurrentState.Initial);
				return false;
			}
			catch (Exception ex)
			{
				Dispatcher?.Invoke(() => { MessageBoxEx.Show(this, string.Format("Device port is being used by other program. Please make sure no other programs are using the port and/or device."), "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning); });
				Logger.Error(ex);
				sendLogViaFtp();
				return false;
			}

			if (_tm.Cameras.Count > 0)
			{
				rectBorder.Visibility = Visibility.Visible;
				imgWebCam.Source = _blankImage;
			}
			return true;
		}

		/// <summary>
		/// Async void handler: because of ConfigureAwait(false) the continuations may run off the
		/// UI thread, which is why they reach controls through Dispatcher.Invoke. Order matters:
		/// the first await waits for the diagnostic continuation, which creates
		/// userSessionRecorder, so the second await can use it.
		/// </summary>
		private async void btnStart_Click(object sender, RoutedEventArgs e)
		{
			Logger.Debug("Diagnostics session started.");

			try
			{
				_isRunning = true;
				_isSaved = false;
				// Resetting _initial and _flipped restarts orientation auto-detection in
				// centerOfPressureMovement for the new session.
				_initial = true;
				_flipped = false;

				// Flips the webcam image for recording; renderVideo first stops a running preview.
				renderVideo();

				if (!_isVideoOff && CameraList.Count >= 2)
				{
					// The camera manager is recreated and the preview started again, so
					// onImageCaptured is attached to a fresh camera.
					stopCamera();
					if (!_isPreviewing) { switchPreview(); }
				}

				if (_device != null)
				{
					ISessionRecordingStarter diagnosticRecorder = null;
					ISessionRecordingStarter userSessionRecorder = null;
					try
					{
						// The first argument runs each given action synchronously on the UI thread
						// through Dispatcher.Invoke.
						_sessionPlayer = new SessionPlayer(action => Dispatcher.Invoke(action), new DummyDispatcher());
						_sessionPlayer.AddPainter(new InitDiagnosticPainter(2000));
					}
					catch (Exception ex)
					{
						MessageBoxEx.Show(this, "Problem initializing session. Please try starting again.", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
						Logger.Error(ex);
						sendLogViaFtp();
						setButtons(CurrentState.Initial);
						loadDevice();
						setButtons(CurrentState.Loaded);
						return;
					}

					txtInstructions.Text = "Follow the instructions.\nMake sure you are not standing on the plate.";

					if (!_isVideoOff)
					{
						if (_tm?.Cameras.Count > 0)
						{
							tempAviFileCleanup();
							_aviFileName = Path.GetTempPath() + Path.GetRandomFileName() + ".avi";
							if (!String.IsNullOrEmpty(_aviFileName))
							{
								if (_tm == null) { _tm = new TouchlessMgr(); }
								_cam = _tm.CurrentCamera;

								if (_cam != null)
								{
									_isAviStreamCreated = false;
									// A manager left from a previous run is closed first; the
									// stream itself is created later by onImageCaptured on the
									// first frame.
									if (_aviMgr != null) { _aviMgr.Close(); _aviMgr = null; }
									_aviMgr = new AviFile.AviManager(_aviFileName, false);
									// Removing before adding keeps a single subscription even if
									// the preview already attached the handler.
									_cam.OnImageCaptured -= onImageCaptured;
									_cam.OnImageCaptured += onImageCaptured;
								}
							}
						}
					}

					setButtons(CurrentState.Recording);

					toggleRefreshButton();

					// The diagnostic data is kept in _diagnostic for applyQuickFix after the user
					// session.
					diagnosticRecorder = _sessionPlayer.PrepareToRecord(_device, "Diagnostic");

					_diagnostic = diagnosticRecorder.Session.Data;

					// This continuation runs once the diagnostic recording task ends: it raises
					// the batch rate to 20, swaps the start-up painter for the centre-of-pressure
					// painter, starts the position timer after 2000 ms and prepares the user
					// recording.
					await diagnosticRecorder.StartRecording().ContinueWith(task =>
					{
						_deviceParameters.BatchModeFps = 20;
						_sessionPlayer.RemovePainter("Diagnostic");

						_sessionPlayer.AddPainter(new ChangePositionPainter(centerOfPressureMovement));

						_imgNum = 0;
						_progress = MAX_COUNTER_STEPS;
						_timer?.Dispose();
						// Only the first firing counts: onCallBack disposes _timer at once, so the
						// 10000 ms period never repeats, and transformSingleImage creates a new
						// timer for each later position.
						_timer = new System.Threading.Timer(animationTimer => onCallBack(), null, 2000, 1000 * _progress);

						// The session name joins the driver file name with "_Session_" and a
						// month-day-year, hour-minute-second stamp; saveToDiskAndSubmit uses it
						// for the .mxs, .avi and .zip names.
						userSessionRecorder = _sessionPlayer.PrepareToRecord(_device, Path.GetFileNameWithoutExtension(_fileName) + string.Format("_Session_{0:MMddyyyy-HHmmss}", DateTime.Now));
						_session = userSessionRecorder.Session.DataRaw ?? userSessionRecorder.Session.Data;
					}).ConfigureAwait(false);

					// Runs when the user recording task ends: timers are stopped and the batch
					// rate restored before any failure is reported.
					await userSessionRecorder.StartRecording().ContinueWith(task =>
					{
						stopTimers();
						_deviceParameters.BatchModeFps = _originalFps;

						if (task.IsFaulted)
						{
							var userMessage = task.Exception?.GetUserMessage() ?? "Session was interrupted. Please check if device is still connected.";
							// A no-response error code replaces the message with one naming the
							// port.
							if (task.Exception.HasErrorCode(ErrorCode.NoResponseFromDevice))
							{
								userMessage = string.Format("No response from device on port {0}. Please try to reconnect device.", _deviceParameters.Port);
							}
							Dispatcher.Invoke(() => MessageBoxEx.Show(this, userMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Stop));
							sendLogViaFtp();
						}
					}).ConfigureAwait(false);
				}
				else
				{
					setButtons(CurrentState.Initial);
					MessageBoxEx.Show(this, "Please select device driver file, prior to recording session.", "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				sendLogViaFtp();
			}
		}

		/// <summary>
		/// Mirrors the webcam image vertically about its top edge and shifts it down by 164 units;
		/// it applies only when the transform is Identity, so repeated Starts do not stack flips,
		/// and turnOffVideo restores Identity.
		/// </summary>
		private void renderVideo()
		{
			try
			{
				ScaleTransform scleTransform = new ScaleTransform { ScaleY = -1 };

				// Stopping a running preview comes first, because the flip is skipped while
				// _isPreviewing is true.
				if (_isPreviewing) { switchPreview(); }
				if ((Equals(imgWebCam.RenderTransform, Transform.Identity)) && !_isPreviewing)
				{
					TranslateTransform translateTransform = new TranslateTransform { Y = 164 };
					var transformGroup = new TransformGroup();

					transformGroup.Children.Add(scleTransform);

					const double d = 164;
					if (!translateTransform.Y.Equals(d))
					{
						translateTransform.Y = d;
					}
					transformGroup.Children.Add(translateTransform);

					imgWebCam.RenderTransform = transformGroup;
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				sendLogViaFtp();
			}
		}

		/// <summary>
		/// Runs on a timer thread once per position: it starts the one-second countdown, blocks 10
		/// s while it runs, then advances through transformSingleImage, which schedules the next
		/// call. Timing: ticks at 0 s to 9 s bring _progress from 10 to 0, which stops the
		/// countdown just before the sleep ends.
		/// </summary>
		private void onCallBack()
		{
			try
			{
				_timer?.Dispose();
				// A stopped player or an index outside 0 to 13 ends the session as aborted; once
				// stopRecording has set -2, every later call lands here.
				if (_sessionPlayer.State == SessionPlayerStatus.Stopped || _imgNum > MAX_POSITION_NUMBERS || _imgNum < 0)
				{
					stopRecording(false);
					return;
				}

				if (_imgNum >= 0 && _imgNum <= MAX_POSITION_NUMBERS)
				{
					_timerProgress?.Dispose();
					_timerProgress = new System.Threading.Timer(progressTimer => onElapsed(), null, 0, 1000);
				}

				// The sleep is checked against this captured player: if Stop set _imgNum negative
				// or Start made a new player during the 10 s, the call returns without advancing.
				var sessionPlayer = _sessionPlayer;
				Thread.Sleep(10000);
				if (_imgNum < 0 || !ReferenceEquals(sessionPlayer, _sessionPlayer)) { return; }

				transformSingleImage();
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				sendLogViaFtp();
			}
		}

		/// <summary>
		/// Shows the caption for the current index, moves the footprint, then increments _imgNum;
		/// Dispatcher.Invoke is synchronous, so the UI reads _imgNum before the increment.
		/// </summary>
		private void transformSingleImage()
		{
			if (_imgNum > -1 && _imgNum < MAX_POSITION_NUMBERS)
			{
				// Example: index 0 turns _caps[0] into "Follow the instructions..." by replacing
				// its opening words; index 3 shows "Position 3" above _caps[3].
				Dispatcher.Invoke(() => txtInstructions.Text = _imgNum > 0 ? "Position " + _imgNum + "\n" + _caps[_imgNum] : _imgNum == 0 ? _caps[_imgNum].Replace("Click \"Start\" and f", "F") : string.Empty);

				if (_imgNum > 0)
				{
					Dispatcher.Invoke(() =>
					{
						imgFootPrint.Visibility = Visibility.Visible;
						moveFootPrint(_imgNum);
					});
				}
			}

			_imgNum++;

			// Reaching 14 finishes: timers stop, the screen shows completion, and after a 2 s
			// pause finishUserSession starts without being awaited, handling its own errors.
			if (_imgNum == MAX_POSITION_NUMBERS + 1)
			{
				stopTimers();

				Dispatcher.Invoke(() =>
				{
					txtInstructions.Text = "Session recording completed.\nSaving session.";
					imgFootPrint.Visibility = Visibility.Hidden;
					lblProgress.Content = string.Empty;
					imgWebCam.Source = _blankImage;
				});

				Thread.Sleep(2000);

				finishUserSession().ConfigureAwait(false);

				return;
			}

			_timer?.Dispose();
			// Due time 0 calls onCallBack right away for the next index.
			_timer = new Timer(animationTimer => onCallBack(), null, 0, 1000 * _progress);
		}

		private void stopTimers()
		{
			try
			{
				_timer?.Dispose();
				_timerProgress?.Dispose();
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				sendLogViaFtp();
			}
		}

		/// <summary>
		/// Order: stopRecording stops the player and resets _progress to 10, applyQuickFix then
		/// inspects the diagnostic data behind the wait overlay, and only then is the session
		/// saved.
		/// </summary>
		private async Task finishUserSession()
		{
			try
			{
				stopRecording(true);

				Dispatcher.Invoke(() => grdWaitOverlay.Visibility = Visibility.Visible);

				await applyQuickFix().ConfigureAwait(false);

				Dispatcher.Invoke(() => grdWaitOverlay.Visibility = Visibility.Hidden);

				save();
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				sendLogViaFtp();
			}
		}

		/// <summary>
		/// Each tick shows the remaining seconds, lowers _progress on the UI thread and lets
		/// displayProgressInfo react to the new value. Example: with _progress 7 the label reads
		/// "00:07" and the value becomes 6; with 10 it reads "00:10". During the lead-in (_imgNum
		/// 0) no time is shown.
		/// </summary>
		private void onElapsed()
		{
			try
			{
				if (_imgNum > 0)
				{
					Dispatcher.Invoke(() => lblProgress.Content = "00:" + (_progress.ToString().Length < 2 ? @"0" + _progress : _progress.ToString()));
				}
				Dispatcher.Invoke(() => _progress--);

				displayProgressInfo(_progress);
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				sendLogViaFtp();
			}
		}

		private void displayProgressInfo(int progress)
		{
			switch (progress)
			{
				// The tenth tick lands here: _progress goes back to 10 for the next position and
				// both timers are stopped on the UI thread, ending this countdown before
				// onCallBack finishes its sleep.
				case 0:
					_progress = MAX_COUNTER_STEPS;
					Dispatcher.Invoke(stopTimers);

					break;
				// At 9, the first tick of a countdown once decremented, the spoken and shown prompt depends on the
				// current position: blank for the lead-in, "Step Into The First Position" for 1,
				// "Go To Next Position" for 2 to 12, and "Recording Completed" for 13.
				case MAX_COUNTER_STEPS - 1:
					if (_imgNum == 0)
					{
						Dispatcher.Invoke(() => { lblProgress.Content = string.Empty; });
					}
					else if (_imgNum > 0 && _imgNum < 2)
					{
						Dispatcher.Invoke(() => { lblProgress.Content = "Step Into The First Position"; });
						if (_isVoicePromptAvailable)
						{
							// The label text is read inside the UI call, so the phrase just set is
							// the one spoken.
							Dispatcher.Invoke(() => { Synth.SpeakAsync(lblProgress.Content.ToString()); });
						}
					}
					else if (_imgNum > 1 && _imgNum < MAX_POSITION_NUMBERS)
					{
						Dispatcher.Invoke(() => { lblProgress.Content = "Go To Next Position"; });
						if (_isVoicePromptAvailable)
						{
							Dispatcher.Invoke(() => { Synth.SpeakAsync(lblProgress.Content.ToString()); });
						}
					}
					else if (_imgNum == MAX_POSITION_NUMBERS)
					{
						Dispatcher.Invoke(() => { lblProgress.Content = "Recording Completed"; });
						if (_isVoicePromptAvailable)
						{
							Dispatcher.Invoke(() => { Synth.SpeakAsync(lblProgress.Content.ToString()); });
						}
					}
					break;
			}
			// Any value outside 0 to MAX_COUNTER_STEPS is pulled back to the full count.
			if (progress > MAX_COUNTER_STEPS || progress < 0) { _progress = MAX_COUNTER_STEPS; }
		}

		/// <summary>
		/// Places the footprint by position: 1 at the base offsets, 2 to 4 stepping along X by
		/// Width - 5, 5 to 8 on a row shifted by Height - 25 and stepping back, 9 and above on a
		/// row at (Height - 15) / 2. initY feeds the X offset and initX the Y offset. Example with
		/// Width 60, Height 100, base 0: position 3 gives X 110, Y 0; position 6 gives X 110, Y 75;
		/// position 10 gives X 55, Y 42.
		/// </summary>
		private void moveFootPrint(int spriteNum)
		{
			var initY = (int)_initialY;
			var initX = (int)_initialX;
			var translateTransform = new TranslateTransform();
			if (spriteNum > 0 && spriteNum < 2)
			{
				initY = (int)_initialY;
				initX = (int)_initialX;
			}
			else if (spriteNum >= 2 && spriteNum < 5)
			{
				initY = (int)_initialY + ((int)imgFootPrint.Width - 5) * (spriteNum - 1); initX = (int)_initialX;
			}
			else if (spriteNum >= 5 && spriteNum < 9)
			{
				initY = (int)_initialY + ((int)imgFootPrint.Width - 5) * (8 - spriteNum); initX = (int)_initialX + (int)imgFootPrint.Height - 25;
			}
			else if (spriteNum >= 9)
			{
				initY = (int)_initialY + ((int)imgFootPrint.Width - 5) * (spriteNum - 9);
				initX = (int)_initialX + (((int)imgFootPrint.Height - 15) / 2);
			}

			translateTransform.X = initY;
			translateTransform.Y = initX;
			var transformGroup = new TransformGroup();

			transformGroup.Children.Add(translateTransform);
			// Index 0 hides the footprint instead of moving it.
			if (spriteNum > 0) { imgFootPrint.RenderTransform = transformGroup; }
			else if (spriteNum == 0) { imgFootPrint.Visibility = Visibility.Hidden; }
		}

		/// <summary>
		/// Painter callback for a frame position: computes centre of gravity and pressure over the
		/// first selection, maps the centre onto the board image and fills the numeric labels. It
		/// sets control properties directly, so it has to run on the UI thread.
		/// </summary>
		private void centerOfPressureMovement(int position)
		{
			var massCalc = new FrameStatCalculator();

			var sessionData = _sessionPlayer.GetSession()?.Data;
			var startingFrame = sessionData.GetFrame(position);
			var startingSelection = sessionData.Selections[0];
			var cogCalc = new CogCalculator();
			var startingCentre = cogCalc.Calc(startingFrame, startingSelection);

			var startingPressureAtCog = massCalc.GetTotalPressure(startingSelection, startingFrame);
			var startingTotalFramePressure = startingPressureAtCog.Pressure;
			// Mean pressure per sensel; a frame with no counted sensels gives 0 instead of
			// dividing by zero.
			var startingMeanPressure = startingPressureAtCog.SenselCount == 0 ? 0 : startingTotalFramePressure / startingPressureAtCog.SenselCount;
			try
			{
				ScaleTransform sceleTransform = new ScaleTransform { ScaleY = 1, ScaleX = 1 };
				RotateTransform rotateTransform = new RotateTransform { Angle = 0 };
				SkewTransform skewTransform = new SkewTransform { AngleX = 0, AngleY = 0 };
				TranslateTransform translateTransform = new TranslateTransform();

				/*auto-detect the side-orientation*/
				double xPos;
				double yPos;
				// While _initial is set and total pressure exceeds 70, the centre decides
				// orientation once: x >= 44 and y >= 12 means flipped, x <= 20 and y <= 20 means
				// normal, and any other spot leaves it undecided for later frames. Example: a
				// centre at x 50, y 15 sets _flipped and ends detection.
				if ((startingTotalFramePressure > 70) && _initial)
				{
					xPos = startingCentre.X;
					yPos = startingFrame.Height - startingCentre.Y - 1;

					if (xPos >= 44 && yPos >= 12) { _flipped = true; _initial = false; }
					if (xPos <= 20 && yPos <= 20) { _flipped = false; _initial = false; }
				}

				// Normal orientation inverts Y; flipped orientation inverts X instead and keeps
				// the raw Y.
				if (!_flipped)
				{
					xPos = startingCentre.X;
					yPos = startingFrame.Height - startingCentre.Y - 1;
				}
				else
				{
					xPos = startingFrame.Width - startingCentre.X - 1;
					yPos = startingCentre.Y;
				}

				// zeroPointX, from the board's top margin, offsets Y, and zeroPointY, from its
				// left margin, border and first column, offsets X; both subtract half the marker
				// width so the marker is centred on the point.
				double zeroPointX = imgBalanceBoard.Margin.Top - imgCenterOfGravity.ActualWidth / 2;
				double zeroPointY = imgBalanceBoard.Margin.Left + rectBoardEdge.StrokeThickness + grid1.ColumnDefinitions[0].ActualWidth - imgCenterOfGravity.ActualWidth / 2;

				// Column 63 reaches the full inner width of 640 minus both strokes, and row 31
				// reaches 320 minus both strokes. Example with stroke 2: xPos 31.5 gives 0.5 * 636
				// = 318 plus the offsets.
				translateTransform.X = xPos / 63 * (640 - (rectBoardEdge.StrokeThickness * 2)) + zeroPointY + rectBoardEdge.StrokeThickness;
				translateTransform.Y = yPos / 31 * (320 - (rectBoardEdge.StrokeThickness * 2)) + zeroPointX + rectBoardEdge.StrokeThickness;
				TransformGroup transformGroup = new TransformGroup();

				transformGroup.Children.Add(sceleTransform);
				transformGroup.Children.Add(rotateTransform);
				transformGroup.Children.Add(skewTransform);
				transformGroup.Children.Add(translateTransform);
				imgCenterOfGravity.RenderTransform = transformGroup;
				imgCenterOfGravity.Visibility = Visibility.Visible;

				// Window_Loaded collapses these labels, so the values are written but not shown.
				lblFrames.Content = _sessionPlayer.CurrentPosition;
				lblPresMin.Content = startingMeanPressure.ToString("#,##.00", CultureInfo.InvariantCulture);
				lblPresMax.Content = startingTotalFramePressure.ToString("#,##.00", CultureInfo.InvariantCulture);
				lblX.Content = startingCentre.X.ToString("#,##.00", CultureInfo.InvariantCulture) + " - " + translateTransform.X.ToString("#,##.00", CultureInfo.InvariantCulture);
				lblY.Content = startingCentre.Y.ToString("#,##.00", CultureInfo.InvariantCulture) + " - " + translateTransform.Y.ToString("#,##.00", CultureInfo.InvariantCulture);
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				sendLogViaFtp();
			}
		}

		private void btnStop_Click(object sender, RoutedEventArgs e) { stopRecording(false); }

		/// <summary>
		/// Shared end of a session, aborted (Stop button, stopped player) or complete (from
		/// finishUserSession). Setting _imgNum to -2 makes a sleeping onCallBack return and any
		/// later one come back here; the player is stopped last, after the UI is reset on the UI
		/// thread.
		/// </summary>
		private void stopRecording(bool sessionWasComplete)
		{
			try
			{
				_isRunning = false;
				_initial = true;
				_imgNum = -2;
				_progress = MAX_COUNTER_STEPS;
				Dispatcher.Invoke(() =>
				{
					turnOffVideo();
					toggleRefreshButton();
					stopTimers();
					imgFootPrint.Visibility = Visibility.Hidden;
					imgCenterOfGravity.Visibility = Visibility.Hidden;
					lblProgress.Content = string.Empty;
					lblFrames.Content = string.Empty;
					lblX.Content = string.Empty;
					lblY.Content = string.Empty;
					lblPresMin.Content = string.Empty;
					lblPresMax.Content = string.Empty;
					// A complete session moves to Recorded so Save stays available; an aborted one
					// returns to Loaded with the idle instructions.
					if (sessionWasComplete)
					{
						txtInstructions.Text = "Please wait. Session is being saved.";
						setButtons(CurrentState.Recorded);
					}
					else
					{
						txtInstructions.Text = _isVideoOff && !_caps[0].StartsWith("Focus your camera on the balance plate.") ? _caps[0] : "Focus your camera on the balance plate.\n" + _caps[0];
						setButtons(CurrentState.Loaded);
					}
				});
				_sessionPlayer.Stop();
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				sendLogViaFtp();
			}
		}

		/// <summary>
		/// Detaches capture, closes the AVI manager and stream so the next Start begins a new file,
		/// and with a camera present recreates the manager, restores the untransformed image and
		/// calls switchPreview, which toggles by the button caption.
		/// </summary>
		private void turnOffVideo()
		{
			if (!_isVideoOff)
			{
				if (_cam != null)
				{
					_cam.OnImageCaptured -= onImageCaptured;
				}

				Dispatcher.Invoke(() => imgWebCam.Source = _blankImage);
				if (_aviMgr != null) { _aviMgr.Close(); _aviMgr = null; }
				if (_vs != null) { _vs.GetFrameClose(); _vs = null; }
				if (_tm?.Cameras.Count > 0)
				{
					stopCamera();
					try
					{
						Dispatcher.Invoke(() => imgWebCam.RenderTransform = Transform.Identity);
					}
					catch (Exception ex)
					{
						Logger.Error(ex);
						sendLogViaFtp();
					}
					Dispatcher.Invoke(switchPreview);
				}
			}
		}

		/// <summary>
		/// Startup path for command-line use: with a driver path given, its file-name serial is
		/// compared with the command-line serial before anything loads, and on a match the driver
		/// is loaded and the window prepared for Start without the file dialog. The preview then
		/// starts when a camera exists.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			WindowState = WindowState.Normal;

			if (_deviceFileName.Length > 0)
			{
				var serialNumberFromFn = getSerialNumberFromFileName(_deviceFileName);
				// This comparison does not consult the ignore flag, unlike checkInputParameters.
				if (_cmdSerialNumber.Length != 0 && !serialNumberFromFn.Equals(_cmdSerialNumber, StringComparison.InvariantCulture))
				{
					MessageBoxEx.Show(this,
						"Device driver might be incompatible with current device",
						"Warning!",
						MessageBoxButton.OK,
						MessageBoxImage.Warning);

					txtInstructions.Text = "Click the \"Select Device\" button to select device driver (*.mxd file).";
				}
				else
				{
					_fileName = _deviceFileName;
					// The prepared view is shown only when the device loaded; otherwise the user
					// is sent to the file dialog.
					if (loadDevice() && _parametersSupplied)
					{
						// A failed check returns before the rest of this method runs, including
						// the preview start below.
						if (!checkInputParameters()) { return; }
						btnOFD.Visibility = Visibility.Hidden;
						txtDeviceInfo.Text = "Device: " + Path.GetFileNameWithoutExtension(_fileName);
						txtDeviceInfo2.Text = "Communication port: " + _deviceParameters.Port;
						setButtons(CurrentState.Loaded);
						rectBoardEdge.Visibility = Visibility.Visible;
						imgBalanceBoard.Visibility = Visibility.Visible;
						imgBalanceBoard.Source = _boardInitialBitmap;
						txtInstructions.Text = _isVideoOff && !_caps[0].StartsWith("Focus your camera on the balance plate.") ? _caps[0] : "Focus your camera on the balance plate.\n" + _caps[0];
					}
					else
					{
						btnOFD.Visibility = Visibility.Visible;
						txtInstructions.Text = "Click the \"Select Device\" button to select device driver (*.mxd file).";
						setButtons(CurrentState.Initial);
					}
				}
			}
			else
			{
				btnOFD.Visibility = Visibility.Visible;
				setButtons(CurrentState.Initial);
			}

			if (CameraList.Count >= 2)
			{
				try
				{
					switchPreview();
				}
				catch (Exception ex)
				{
					// Only failures with this message prefix are reported, and other exceptions
					// are ignored; selecting index 0 switches to "Video Off" through
					// cbCamera_SelectionChanged.
					if (ex.Message.StartsWith("Unable to start camera."))
					{
						MessageBoxEx.Show(this,
							"Unable to turn on selected camera.\nPlease check if it is not being used by another application.\nTurning video off.",
							"Warning!",
							MessageBoxButton.OK,
							MessageBoxImage.Warning);
						Logger.Error(ex, "Unable to start camera.");
						sendLogViaFtp();
						cbCamera.SelectedIndex = 0;
					}
				}
			}

			_initialX = 0;
			_initialY = 0;

			lblFrames.Visibility = Visibility.Collapsed;
			lblPresMax.Visibility = Visibility.Collapsed;
			lblPresMin.Visibility = Visibility.Collapsed;
			lblX.Visibility = Visibility.Collapsed;
			lblY.Visibility = Visibility.Collapsed;
		}

		private void btnSave_Click(object sender, RoutedEventArgs e) { save(); }

		/// <summary>
		/// While _isSaved is false every call repeats the save and upload; turnOffVideo comes first
		/// so the AVI manager is closed before the file is copied.
		/// </summary>
		private void save()
		{
			try
			{
				if (!_isSaved)
				{
					Dispatcher.Invoke(() => grdWaitOverlay.Visibility = Visibility.Visible);
					try
					{
						turnOffVideo();
						saveToDiskAndSubmit();
					}
					catch (Exception ex)
					{
						Logger.Error(ex);
						sendLogViaFtp();
					}
					Dispatcher.Invoke(() => grdWaitOverlay.Visibility = Visibility.Hidden);
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				sendLogViaFtp();
			}
		}

		/// <summary>
		/// Runs entirely inside Dispatcher.Invoke because it shows dialogs and sets controls, and
		/// finishUserSession may reach it from a thread-pool thread. Steps: write the .mxs, copy
		/// the AVI beside it, zip both with the driver and log, delete the loose copies, archive
		/// any _original driver backup, then offer the upload.
		/// </summary>
		private void saveToDiskAndSubmit()
		{
			try
			{
				Dispatcher.Invoke(() =>
				{
					using (var sfDlg = new SaveFileDialog())
					{
						sfDlg.Title = "Save session as...";
						sfDlg.DefaultExt = ".mxs";
						sfDlg.Filter = "BrisaVo Session (*.mxs)|*.mxs";

						DirectoryInfo ndr;
						System.Windows.Forms.DialogResult result;
						if (_parametersSupplied && _outputFileName.Length > 0)
						{
							// Command-line mode strips the output file's name and ".mxd" from its
							// path and skips the dialog. Example: "C:\Data\Plate_1234.mxd" becomes
							// "C:\Data\", so the session goes to "C:\Data\<session name>.mxs".
							ndr = new DirectoryInfo(_outputFileName.Replace(Path.GetFileNameWithoutExtension(_outputFileName), string.Empty).
								Replace(".mxd", string.Empty));
							sfDlg.InitialDirectory = ndr.ToString();
							sfDlg.FileName = Path.Combine(ndr.FullName, _session.Name + ".mxs");
							result = System.Windows.Forms.DialogResult.OK;
						}
						else
						{
							// Interactive mode starts the dialog in the user's Documents folder.
							ndr = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
							sfDlg.InitialDirectory = ndr.ToString();
							sfDlg.FileName = _session.Name + ".mxs";
							result = sfDlg.ShowDialog();
						}

						if (result == System.Windows.Forms.DialogResult.OK)
						{
							new BrisaVo.Core.Files.SessionFile().Save(sfDlg.FileName, new Session(_session));

							//copy AVI to destination
							if (!string.IsNullOrEmpty(_aviFileName) && File.Exists(_aviFileName))
							{
								try
								{
									File.Copy(_aviFileName, ndr + @"\" + _session.Name + ".mxs.avi");
									File.Delete(_aviFileName);
								}
								catch (Exception ex)
								{
									MessageBoxEx.Show(this, "Failed to save and delete from save button click.\nException: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
									Logger.Error(ex, "Failed to save and delete from save button click");
									sendLogViaFtp();
								}
							}

							// After zipping, the loose .mxs and .mxs.avi copies are deleted, so
							// only the archive stays in the folder.
							compressFiles(ndr, sfDlg);
							File.Delete(sfDlg.FileName);
							if (File.Exists(ndr + @"\" + _session.Name + ".mxs.avi"))
							{
								File.Delete(ndr + @"\" + _session.Name + ".mxs.avi");
							}
							// A backup named <driver>_original.mxd is copied to a timestamped
							// _archive_ name, overwriting any existing copy, and then removed.
							if (File.Exists(_fileName.Replace(".mxd", "_original.mxd")))
							{
								File.Copy(_fileName.Replace(".mxd", "_original.mxd"),
									_fileName.Replace(".mxd", "_archive_" + string.Format("{0:yyyMMdd_HHmm}", DateTime.Now) + ".mxd"),
									true);

								File.Delete(_fileName.Replace(".mxd", "_original.mxd"));
							}

							// sent is true after a successful upload form, false when the form
							// returned false, and null when the host did not answer or an error
							// occurred.
							var sent = transferFiles(ndr);

							// Explorer opens with the archive selected only when sent is false;
							// the command-line folder already ends with a separator, so no "\" is
							// added in that branch.
							if (_parametersSupplied && _outputFileName.Length > 0)
							{
								if (sent == false)
								{
									Process.Start("explorer.exe", "/select, \"" + ndr + _session.Name + ".zip\"");
								}
							}
							else
							{
								if (sent == false)
								{
									Process.Start("explorer.exe", "/select, \"" + ndr + @"\" + _session.Name + ".zip\"");
								}
							}
							// A null result counts as not saved, so Save stays enabled.
							_isSaved = sent ?? false;
							if (_isSaved)
							{
								txtInstructions.Text = "Session saved.\nYou can start another session.";
								setButtons(CurrentState.Loaded);
								// After a successful upload the device is reconnected and the
								// preview toggled, ready for the next session.
								resetUtilityToInitialState();
							}
							else
							{
								txtInstructions.Text = "Session recording completed.\nSave session using \"Save\" button.\nYou can start another session, but current session data will be lost.";
								setButtons(CurrentState.Recorded);
							}
						}
						else
						{
							_isSaved = false;
							txtInstructions.Text = "Session recording completed.\nSave session using \"Save\" button.\nYou can start another session, but current session data will be lost.";
							setButtons(CurrentState.Recorded);
						}
					}
				});
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				sendLogViaFtp();
			}
		}

		private void resetUtilityToInitialState()
		{
			try
			{
				_device.Disconnect();
				loadDevice();
				switchPreview();
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				sendLogViaFtp();
			}
		}

		/// <summary>
		/// Pings the upload host with a 1 s timeout and a 32-byte payload before opening the upload
		/// form, whose dialog result is returned.
		/// </summary>
		private bool? transferFiles(DirectoryInfo ndr)
		{
			bool? sent = default(bool?);
			var pinger = new Ping();
			var buffer = new byte[32];
			var pingOptions = new PingOptions
			{
				DontFragment = true
			};
			try
			{
				var reply = pinger.Send("ftp.reports.example", 1000, buffer, pingOptions);
				if (reply != null && reply.Status == IPStatus.Success)
				{
					sent = new EvnoVan.FTP.ContactForm(ndr.ToString(), _session.Name) { Owner = this }.ShowDialog();
					if ((sent != null) && ((bool)sent == false))
					{
						alternativeMetodOfTransmission();
					}
				}
				else
				{
					alternativeMetodOfTransmission();
				}
			}
			catch (Exception e)
			{
				Logger.Error(e);
				sendLogViaFtp();
				alternativeMetodOfTransmission();
			}
			return sent;
		}

		/// <summary>
		/// Builds &lt;session name&gt;.zip in the save folder at compression level 9 with every
		/// entry at the archive root: the session, the copied video if present, the output driver
		/// when given or else the loaded one, any _original backup and the log.
		/// </summary>
		private void compressFiles(DirectoryInfo ndr, System.Windows.Forms.SaveFileDialog sfDlg)
		{
			using (var zip = new Ionic.Zip.ZipFile(ndr + @"\" + _session.Name + ".zip"))
			{
				zip.CompressionLevel = Ionic.Zlib.CompressionLevel.Level9;
				zip.UpdateFile(sfDlg.FileName, @"\");
				if (File.Exists(ndr + @"\" + _session.Name + ".mxs.avi"))
				{
					zip.UpdateFile(ndr + @"\" + _session.Name + ".mxs.avi", @"\");
				}
				zip.UpdateFile((_outputFileName.Length > 0 ? _outputFileName : _fileName), @"\");
				if (File.Exists(_fileName.Replace(".mxd", "_original.mxd")))
				{
					zip.UpdateFile(_fileName.Replace(".mxd", "_original.mxd"), @"\");
				}
				if (File.Exists(Config.Log.FilePath))
				{
					zip.UpdateFile(Config.Log.FilePath, @"\");
				}

				zip.Save();
			}
		}

		/// <summary>
		/// Only shows where to send the archive; the caller decides whether Explorer opens.
		/// </summary>
		private void alternativeMetodOfTransmission()
		{
			MessageBoxEx.Show(this, 
				"Please send saved session archive to the following email address: support@reports.example.\n" +
				"If archive is too big for an email attachment, please call ZenroDor at: +1 (555) 010-0100 and we will arrange alternative.\n" +
				"Location of the saved session archive will be opened now.",
				"Information", MessageBoxButton.OK,
				MessageBoxImage.Information);
		}

		/// <summary>
		/// Looks for pressure at the start of the diagnostic recording over at most 60 * _progress
		/// frames; as stopRecording has just set _progress to 10 the limit is 600, so 450 frames
		/// give 450 and 900 give 600. Non-zero pressure leads to questions: Yes tells the user to
		/// record again, No offers an automatic adjustment.
		/// </summary>
		private async Task applyQuickFix()
		{
			var diagnosticData = _diagnostic;

			var selection = new FrameOfMaxBuilder().Build(diagnosticData, 1, diagnosticData.FramesCount < 60 * _progress ? diagnosticData.FramesCount : 60 * _progress);
			var frameStatCalculator = new FrameStatCalculator();
			var pressure = frameStatCalculator.GetTotalPressure(diagnosticData.Selections[0], selection);
			if (pressure.Pressure != 0)
			{
				var qfSoP = MessageBoxResult.None;
				var qfDlg = MessageBoxResult.None;

				// Dialog results are captured through Dispatcher.Invoke, which returns only after
				// the box closes, so they can be tested on this thread.
				Dispatcher.Invoke(() =>
				{
					qfSoP = MessageBoxEx.Show(this,
						"It seems that someone was standing on the Balance Plate at the very beggining of the session. Is that true? \nClick \"Yes\" if true. Otherwise click \"No.\"",
						"Question", MessageBoxButton.YesNo, MessageBoxImage.Question);
					Logger.Debug("Diagnostics session detected either noise or premature stepping on the plate prior to instructed time.");
				});
				if (qfSoP == MessageBoxResult.Yes)
				{
					Dispatcher.Invoke(() =>
					{
						MessageBoxEx.Show(this,
							"We had some issues with the session you just recorded. Either someone was standing on the Balance Plate, or it detected pressure from another source. " +
							"We will need to record a new session. Please make sure the Balance Plate is clear, and click \"OK\" to record a new session.",
							"Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
						setButtons(CurrentState.Loaded);
						txtInstructions.Text = _isVideoOff && !_caps[0].StartsWith("Focus your camera on the balance plate.") ? _caps[0] : "Focus your camera on the balance plate.\n" + _caps[0];
						Logger.Debug("Dialog response: suggestion of premature stepping was declined.");
					});
				}
				else
				{
					Dispatcher.Invoke(() =>
					{
						qfDlg = MessageBoxEx.Show(this,
							"It seems that your Balance Plate needs some adjustment. Would you like to apply it automatically?",
							"Automatic adjustment", MessageBoxButton.YesNo, MessageBoxImage.Question);
						Logger.Debug("Dialog request: suggestion to implement adjustment.");
					});
					if (qfDlg == MessageBoxResult.Yes)
					{
						Dispatcher.Invoke(() => Logger.Debug("Dialog response: suggestion to implement adjustment was accepted."));
						await performQuickFix().ConfigureAwait(false);
						Dispatcher.Invoke(() => Logger.Debug("Adjustment was implemented."));
						Dispatcher.Invoke(() =>
						{
							txtDeviceInfo.Text = "Device: " + Path.GetFileNameWithoutExtension(_outputFileName.Length > 0 ? _outputFileName : _fileName);
							txtDeviceInfo2.Text = "Communication port: " + _deviceParameters.Port;
						});
					}
					else
					{
						Dispatcher.Invoke(() => Logger.Debug("Dialog response: suggestion to implement adjustment was rejected."));
					}
				}
			}
		}

		/// <summary>
		/// On success the output driver path, when given, becomes _fileName, so later device
		/// reloads and the _original backup lookup use the adjusted driver.
		/// </summary>
		private async Task performQuickFix()
		{
			var quickFix = new QuickFix();
			if (await quickFix.ApplyQuickFix(_sessionPlayer, _fileName, _outputFileName, _originalFps).ConfigureAwait(false))
			{
				Dispatcher.Invoke(() =>
				{
					MessageBoxEx.Show(this,
						"Some settings of your Balance Plate were automatically adjusted. Please try using device with your software to see if the problem persists.",
						"Information", MessageBoxButton.OK, MessageBoxImage.Information);
				});
				if (_outputFileName.Length > 0) { _fileName = _outputFileName; }
			}
			else
			{
				//apply fail logic
				Dispatcher.Invoke(() =>
				{
					MessageBoxEx.Show("Calibration is missing!\nAgjustment is not available.\n\nOriginal device driver and session need to be sent for investigation.", "Warning",
						MessageBoxButton.OK, MessageBoxImage.Warning);
				});
			}
		}

		/// <summary>
		/// Asks about an unsaved session only when a device is loaded and a session was recorded:
		/// Yes saves through the save path, No deletes the temporary AVI, Cancel keeps the window
		/// open. Video and timers are shut down at the end of the handler.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			if (_device != null && _session != null && !_isSaved)
			{
				if (!_isSaved)
				{
					var result = MessageBoxEx.Show(
						this,
						"Would yo like to save session prior to closing application?",
						"",
						MessageBoxButton.YesNoCancel,
						MessageBoxImage.Question);
					switch (result)
					{
						case MessageBoxResult.Yes:
							btnSave_Click(this, null);
							break;
						case MessageBoxResult.No:
							tempAviFileCleanup();
							break;
						case MessageBoxResult.Cancel:
							e.Cancel = true;
							break;
					}
				}
				else if (_isRunning)
				{
					var result = MessageBoxEx.Show(
						this,
						"Session is being recorded, would you like to exit without completing the session recording?",
						"",
						MessageBoxButton.YesNo,
						MessageBoxImage.Question);
					if (result == MessageBoxResult.Yes)
					{
						tempAviFileCleanup();
					}
					else { e.Cancel = true; }
				}
			}

			turnOffVideo();
			_timer?.Dispose();
			_timerProgress?.Dispose();
		}

		/// <summary>
		/// Button layouts applied by setButtons; Previewing is the one state that leaves btnStart
		/// as it was.
		/// </summary>
		private enum CurrentState
		{
			Initial,
			Loaded,
			Previewing,
			Recording,
			Recorded
		}

		/*This assigns isEnabled property to control*/

		private void setButtons(CurrentState state)
		{
			switch (state)
			{
				case CurrentState.Initial:
					btnOFD.IsEnabled = true;
					btnStart.IsEnabled = false;
					btnStop.IsEnabled = false;
					btnSave.IsEnabled = false;
					// Preview and camera refresh follow _isVideoOff, so choosing "Video Off"
					// disables them in most states.
					btnPreview.IsEnabled = !_isVideoOff;
					cbCamera.IsEnabled = true;
					btnRefreshCam.IsEnabled = true;
					break;
				case CurrentState.Loaded:
					btnOFD.IsEnabled = true;
					btnStart.IsEnabled = true;
					btnStop.IsEnabled = false;
					btnSave.IsEnabled = false;
					btnPreview.IsEnabled = !_isVideoOff;
					cbCamera.IsEnabled = true;
					btnRefreshCam.IsEnabled = !_isVideoOff;
					break;
				case CurrentState.Previewing:
					btnOFD.IsEnabled = true;
					btnStop.IsEnabled = false;
					btnSave.IsEnabled = false;
					btnPreview.IsEnabled = true;
					cbCamera.IsEnabled = true;
					btnRefreshCam.IsEnabled = false;
					break;
				case CurrentState.Recording:
					btnOFD.IsEnabled = false;
					btnStart.IsEnabled = false;
					btnStop.IsEnabled = true;
					btnSave.IsEnabled = false;
					btnPreview.IsEnabled = false;
					cbCamera.IsEnabled = false;
					btnRefreshCam.IsEnabled = false;
					break;
				case CurrentState.Recorded:
					btnOFD.IsEnabled = true;
					btnStart.IsEnabled = true;
					btnStop.IsEnabled = false;
					// Save is offered only while the session is unsaved.
					btnSave.IsEnabled = !_isSaved;
					btnPreview.IsEnabled = !_isVideoOff;
					cbCamera.IsEnabled = true;
					btnRefreshCam.IsEnabled = !_isVideoOff;
					break;
			}
		}

		/// <summary>
		/// Copies each camera frame into a new Bitmap, writes it to the AVI while recording and
		/// queues it for display. AddVideoStream or AddFrame is called before the display action is
		/// queued, because that action disposes the bitmap.
		/// </summary>
		private void onImageCaptured(object sender, CameraEventArgs args)
		{
			_latestFrame = args.Image;
			Bitmap latestFrameBmp;
			using (var frameClone = (System.Drawing.Image)_latestFrame.Clone()) { latestFrameBmp = new System.Drawing.Bitmap(frameClone); }

			if (_isRunning)
			{
				if (!_isAviStreamCreated)
				{
					// The first frame while running creates the stream with the x264 FOURCC and a
					// key frame every 10 frames at FRAMERATE 15, passing this frame to
					// AddVideoStream; later frames go to AddFrame.
					_opts = new AviFile.Avi.AVICOMPRESSOPTIONS_CLASS
					{
						fccType = (uint)AviFile.Avi.streamtypeVIDEO,
						fccHandler = (uint)AviFile.Avi.mmioStringToFOURCC("x264", 0),
						dwKeyFrameEvery = 10,
						dwQuality = 0,
						dwFlags = 4,
						dwBytesPerSecond = 0,
						lpFormat = new IntPtr(0),
						cbFormat = 0,
						lpParms = new IntPtr(0),
						cbParms = 0,
						dwInterleaveEvery = 0
					};

					if (_vs != null) { _vs.GetFrameClose(); _vs = null; }
					// If turnOffVideo or cleanup closed the manager, a new temporary file is
					// started.
					if (_aviMgr == null)
					{
						_aviFileName = Path.GetTempPath() + Path.GetRandomFileName() + ".avi"; _aviMgr = new AviFile.AviManager(_aviFileName, false);
					}
					_vs = _aviMgr.AddVideoStream(_opts.ToStruct(), FRAMERATE, latestFrameBmp);

					_isAviStreamCreated = true;
				}
				else
				{
					_vs?.AddFrame(latestFrameBmp);
				}
			}

			Dispatcher?.BeginInvoke(new Action(() =>
			{
				imgWebCam.Source = videoFrame(latestFrameBmp);
				latestFrameBmp.Dispose();
			}));
		}

		/// <summary>
		/// Encodes the bitmap as PNG in memory and decodes it into a BitmapImage; OnLoad makes
		/// EndInit read the whole stream, so disposing the MemoryStream afterwards leaves the image
		/// usable.
		/// </summary>
		private BitmapImage videoFrame(Bitmap frame)
		{
			using (var ms = new MemoryStream())
			{
				frame.Save(ms, ImageFormat.Png);
				var bitmap = new BitmapImage();
				bitmap.BeginInit();
				ms.Seek(0, SeekOrigin.Begin);
				bitmap.StreamSource = ms;
				bitmap.CacheOption = BitmapCacheOption.OnLoad;
				bitmap.EndInit();
				return bitmap;
			}
		}

		/// <summary>
		/// Index 0 is "Video Off". The camera manager is recreated first; a camera choice is
		/// remembered and started, while "Video Off" sets the flag and ends any preview. If a
		/// preview was running on a camera, the final switchPreview restarts it on the new choice,
		/// since the caption was reset but _isPreviewing was not.
		/// </summary>
		private void cbCamera_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			btnRefreshCam.IsEnabled = false;
			toggleRefreshButton();
			stopCamera();
			if (cbCamera.SelectedIndex > 0)
			{
				_selectedCamera = cbCamera.SelectedItem.ToString();
				if (_isPreviewing)
				{
					stopCamera();
					btnPreview.Content = "Preview Video";
					imgWebCam.Source = _blankImage;
				}
			}
			if (cbCamera.SelectedItem != null)
			{
				if (cbCamera.SelectedItem.ToString() == "Video Off")
				{
					_isVideoOff = true;
					if (_isPreviewing)
					{
						stopCamera();
						btnPreview.Content = "Preview Video";
						Dispatcher.Invoke(() => imgWebCam.Source = _blankImage);
						_isPreviewing = false;
					}
					// The focus hint is removed from or put back in front of the current
					// instructions, keeping them in step with _isVideoOff.
					txtInstructions.Text = txtInstructions.Text.Replace("Focus your camera on the balance plate.\n", "");
					btnPreview.IsEnabled = false;
					btnRefreshCam.IsEnabled = true;
					toggleRefreshButton();
				}
				else
				{
					_isVideoOff = false;
					btnPreview.IsEnabled = true;
					try
					{
						startCamera(_selectedCamera);
						txtInstructions.Text = !txtInstructions.Text.StartsWith("Focus your camera on the balance plate.") ? "Focus your camera on the balance plate.\n" + txtInstructions.Text : txtInstructions.Text;
					}
					catch (Exception ex)
					{
						if (ex.Message.StartsWith("Unable to start camera."))
						{
							Logger.Error(ex, "Unable to start camera.");
						}
						sendLogViaFtp();
					}
				}
				if (_isPreviewing) { switchPreview(); }
			}
		}

		/// <summary>
		/// Selects the camera whose display name matches and sets 320 x 240 at FRAMERATE before
		/// making it current; with no match _cam keeps its previous value.
		/// </summary>
		private void startCamera(string selectedCamera)
		{
			if (selectedCamera.Length <= 0) { return; }
			if (_tm != null && _tm.Cameras.Count == 0) { return; }
			foreach (Camera camera in _tm.Cameras)
			{
				if (camera.ToString() == selectedCamera)
				{
					_cam = camera;
					break;
				}
			}
			if (_cam == null) { return; }

			_cam.CaptureWidth = 320;
			_cam.CaptureHeight = 240;
			_cam.Fps = FRAMERATE;
			_tm.CurrentCamera = _cam;
		}

		/// <summary>
		/// Stops capture by disposing the whole manager and creating a new one, so a camera must be
		/// started again with startCamera; the image is blanked through Dispatcher.Invoke.
		/// </summary>
		private void stopCamera()
		{
			_tm?.Dispose();
			_tm = new TouchlessMgr();
			Dispatcher.Invoke(() => imgWebCam.Source = _blankImage);
		}

		/// <summary>
		/// If the manager has no current camera, it is recreated and the selected camera started;
		/// onImageCaptured is then attached once. "Unable to start camera." failures switch the
		/// choice to "Video Off".
		/// </summary>
		private void startPreview()
		{
			setButtons(CurrentState.Previewing);

			try
			{
				if (_tm == null) { _tm = new TouchlessMgr(); }
				if (_tm.CurrentCamera == null)
				{
					if (cbCamera.SelectedIndex > 0)
					{
						stopCamera();
						startCamera(cbCamera.SelectedItem.ToString());
					}
					_cam = _tm.CurrentCamera;
				}

				if (_cam != null)
				{
					_cam.OnImageCaptured -= onImageCaptured;
					_cam.OnImageCaptured += onImageCaptured;
				}
				btnPreview.Content = "Stop Preview";
				_isPreviewing = true;
			}
			catch (Exception ex)
			{
				if (ex.Message.StartsWith("Unable to start camera."))
				{
					MessageBoxEx.Show(this,
						"Unable to turn on selected camera.\nPlease check if it is not being used by another application.\nTurning video off.",
						"Warning!",
						MessageBoxButton.OK,
						MessageBoxImage.Warning);
					cbCamera.SelectedIndex = 0;
				}
				Logger.Error(ex);
				sendLogViaFtp();
			}
		}

		/// <summary>
		/// Detaches the frame handler, recreates the manager and starts the selected camera again
		/// without attaching the handler, so the next preview or recording can attach to it.
		/// </summary>
		private void stopPreview()
		{
			try
			{
				if (_cam != null)
				{
					_cam.OnImageCaptured -= onImageCaptured;
				}
				Dispatcher?.BeginInvoke(new Action(() =>
				{
					imgWebCam.Source = _blankImage;
				}));
				stopCamera();
				if (_tm == null) { _tm = new TouchlessMgr(); }
				if (_tm.CurrentCamera == null)
				{
					if (cbCamera.SelectedIndex > 0)
					{
						try
						{
							startCamera(cbCamera.SelectedItem.ToString());
						}
						catch (Exception ex)
						{
							Logger.Error(ex);
							sendLogViaFtp();
						}
					}
				}
				btnPreview.Content = "Preview Video";
				_isPreviewing = false;
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				sendLogViaFtp();
			}
		}

		private void btnPreview_Click(object sender, RoutedEventArgs e)
		{
			switchPreview();
		}

		/// <summary>
		/// Acts on the button caption, not on _isPreviewing: "Preview Video" starts, "Stop Preview"
		/// stops, and any other caption does nothing. The refresh button is usable only while not
		/// previewing.
		/// </summary>
		private void switchPreview()
		{
			switch (btnPreview.Content.ToString())
			{
				case "Preview Video":
					{
						startPreview();
						btnRefreshCam.IsEnabled = false;
						toggleRefreshButton();
						break;
					}
				case "Stop Preview":
					{
						stopPreview();
						btnRefreshCam.IsEnabled = true;
						toggleRefreshButton();
						break;
					}
			}
		}

		/// <summary>
		/// Picks the normal or blurred refresh icon from btnRefreshCam.IsEnabled, so callers set
		/// IsEnabled before calling it.
		/// </summary>
		private void toggleRefreshButton()
		{
			var e = true;
			if (btnRefreshCam.IsEnabled)
			{
				if (btnRefreshCam.IsEnabled == e)
				{
					var imgRc = new BitmapImage();
					imgRc.BeginInit();
					imgRc.UriSource = new Uri(IMG_PATH + @"\Refresh_Icon.png", UriKind.RelativeOrAbsolute);
					imgRc.EndInit();
					Dispatcher.Invoke(() => imgRefreshCam.Source = imgRc);
				}
			}
			else
			{
				var imgRc = new BitmapImage();
				imgRc.BeginInit();
				imgRc.UriSource = new Uri(IMG_PATH + @"\Refresh_Icon_blured.png", UriKind.RelativeOrAbsolute);
				imgRc.EndInit();
				Dispatcher.Invoke(() => imgRefreshCam.Source = imgRc);

			}
		}

		private void btnCameraSetts_Click(object sender, RoutedEventArgs e)
		{
			if (_tm.CurrentCamera != null)
			{
				_cam = _tm.CurrentCamera;
				var hwndSource = PresentationSource.FromVisual(imgWebCam) as HwndSource;
				if (hwndSource != null)
				{
					_cam.ShowPropertiesDialog(hwndSource.Handle);
				}
			}
		}

		/// <summary>
		/// Closes the AVI manager first so the file can be deleted; a failed delete is logged and
		/// shown to the user.
		/// </summary>
		private void tempAviFileCleanup()
		{
			if (_aviMgr != null) { _aviMgr.Close(); _aviMgr = null; }
			if (String.IsNullOrEmpty(_aviFileName)) { return; }
			if (_aviFileName.Length <= 0) { return; }
			if (!File.Exists(_aviFileName)) { return; }
			try
			{
				File.Delete(_aviFileName);
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Cleaning up temporary video file has failed.");
				sendLogViaFtp();
				MessageBoxEx.Show(this, "Cleaning up temporary video file has failed: " + ex.Message, "Error!", MessageBoxButton.OK, MessageBoxImage.Stop);
			}
		}

		/// <summary>
		/// Re-enumerates cameras: the manager is recreated (a failure here ends the process), the
		/// list is rebuilt from scratch before bindComboBox adds "Video Off", and the first camera
		/// is started.
		/// </summary>
		private void btnRefreshCam_Click(object sender, RoutedEventArgs e)
		{
			btnRefreshCam.IsEnabled = false;
			toggleRefreshButton();
			stopCamera();
			if (_isPreviewing) { stopPreview(); }
			try { _tm = new TouchlessMgr(); }
			catch (Exception ex) { if (ex.Message.Length > 0) { Logger.Error(ex, "TouchlessMgr"); sendLogViaFtp(); Environment.Exit(0); } }

			if (_tm.Cameras.Count > 0)
			{
				_selectedCamera = _tm.Cameras[0].ToString();
				CameraList = new List<string>();
				foreach (Camera cam in _tm.Cameras) { CameraList.Add(cam.ToString()); }
				cbCamera.SelectedItem = _selectedCamera;
			}
			else
			{
				CameraList = new List<string>();
			}

			bindComboBox(cbCamera);

			if (string.IsNullOrEmpty(_selectedCamera) == false)
			{
				try
				{
					startCamera(_selectedCamera);
				}
				catch (Exception ex)
				{
					Logger.Error(ex, "Unable to start camera.");
					sendLogViaFtp();
				}
			}
			btnRefreshCam.IsEnabled = true;
			toggleRefreshButton();
		}

		/// <summary>
		/// Only checked or unchecked change the volume, to 50 or 0; an indeterminate state leaves
		/// it as it is.
		/// </summary>
		private void chkVoicePrompt_Click(object sender, RoutedEventArgs e)
		{
			if (Synth == null) { return; }
			if (chkVoicePrompt.IsChecked == true)
			{
				Synth.Volume = 50;
			}
			else if (chkVoicePrompt.IsChecked == false)
			{
				Synth.Volume = 0;
			}
		}

		/// <summary>
		/// Every size change runs the maximize check and control refresh in OnStateChanged.
		/// </summary>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			OnStateChanged(null);
			base.OnRenderSizeChanged(sizeInfo);
		}

		protected override void OnStateChanged(EventArgs e)
		{
			// On reaching Maximized the state is set to Normal and back to Maximized; the flag
			// stops the nested OnStateChanged calls from repeating this.
			if (WindowState == WindowState.Maximized && !_mIsDuringMaximizing)
			{
				_mIsDuringMaximizing = true;
				WindowState = WindowState.Normal;
				WindowState = WindowState.Maximized;
				_mIsDuringMaximizing = false;
			}
			rectBoardEdge.Refresh();
			imgBalanceBoard.Refresh();
			imgFootPrint.Refresh();
			rectBorder.Refresh();
			imgWebCam.Refresh();
			cbCamera.Refresh();
			btnPreview.Refresh();
			btnRefreshCam.Refresh();
			imgCenterOfGravity.Refresh();
			base.OnStateChanged(e);
		}

		/// <summary>
		/// Manual orientation toggle; while _initial is still set, the next frame with enough
		/// pressure in a deciding area may override it.
		/// </summary>
		private void btnFlipBoard_Click(object sender, RoutedEventArgs e)
		{
			_flipped = !_flipped;
		}

		/// <summary>
		/// Dispatcher.Invoke runs the prompt on the UI thread and blocks the caller until the user
		/// answers, so timer threads can call this.
		/// </summary>
		private void sendLogViaFtp()
		{
			Dispatcher.Invoke(sendLogViaFtpInUi);
		}

		/// <summary>
		/// Asks first, then checks the host with a 1 s ping and returns without a message if it
		/// fails; otherwise uploads the log file over FTP in passive binary mode.
		/// </summary>
		private void sendLogViaFtpInUi()
		{
			var ftpSuggestionToSendErrorReportResult = MessageBoxEx.Show(this,
				"Would you like to send error report to a developer for troubleshooting?",
				"Error report", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (ftpSuggestionToSendErrorReportResult == MessageBoxResult.Yes)
			{
				var fSetts = new FtpSettings
				{
					Host = "ftp.reports.example",
					Username = "<FTP_USERNAME>",
					Password = "<FTP_PASSWORD>",
					TargetFolder = @"Files\Diagnostics",
					SourceFile = Config.Log.FilePath,
					Passive = true,
					Port = 21
				};

				var pinger = new Ping();
				var buffer = new byte[32];
				var pingOptions = new PingOptions { DontFragment = true };
				PingReply reply;
				try
				{
					reply = pinger.Send(fSetts.Host, 1000, buffer, pingOptions);
				}
				catch (PingException)
				{
					return;
				}
				if (reply == null || reply.Status != IPStatus.Success)
				{
					return;
				}

				#region PrepareFileName

				var loadedDevice = Path.GetFileNameWithoutExtension(_fileName) + "_";
				// Zero-pads each part: hour 7 becomes "07".Substring(0, 2) = "07", hour 15 becomes
				// "015".Substring(1, 2) = "15"; the joined time is HHmmss such as "071505".
				var hour = ((@"0" + DateTime.Now.Hour).Substring((DateTime.Now.Hour.ToString().Length > 1 ? 1 : 0), 2));
				var minuter = (@"0" + DateTime.Now.Minute).Substring((DateTime.Now.Minute.ToString().Length > 1 ? 1 : 0), 2);
				var second = (@"0" + DateTime.Now.Second).Substring((DateTime.Now.Second.ToString().Length > 1 ? 1 : 0), 2);
				var time = hour + minuter + second;
				var targetUri = string.Format("{0}/{1}{2}", fSetts.Host, (string.IsNullOrEmpty(fSetts.TargetFolder) ? "" : fSetts.TargetFolder + "/"),
					loadedDevice + "_" + time + "_" + System.IO.Path.GetFileName(fSetts.SourceFile));

				if (!targetUri.ToLower().StartsWith("ftp://")) { targetUri = "ftp://" + targetUri; }

				#endregion

				var request = (FtpWebRequest)WebRequest.Create(targetUri);
				request.UseBinary = true;
				request.UsePassive = fSetts.Passive;
				request.Method = WebRequestMethods.Ftp.UploadFile;
				request.Credentials = new NetworkCredential(fSetts.Username, fSetts.Password);

				var buffLength = 256;
				var buff = new byte[buffLength];
				int contentLen;

				// The log is opened with FileShare.ReadWrite so other writers keep access while it
				// is read, and it is sent in 256-byte chunks.
				using (var stream = request.GetRequestStream())
				{
					using (var fs = File.Open(fSetts.SourceFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					{
						contentLen = fs.Read(buff, 0, buffLength);
						while (contentLen > 0)
						{
							stream.Write(buff, 0, contentLen);
							Thread.Sleep(1);
							contentLen = fs.Read(buff, 0, buffLength);
						}
					}
				}

				using (var ftpWebResponse = (FtpWebResponse)request.GetResponse())
				{
					// FTP reply 226 means the transfer completed; any other status is reported as
					// not submitted.
					if ((ftpWebResponse.StatusDescription).StartsWith("226"))
					{
						MessageBoxEx.Show(this, "Error report was successfully submitted", "Error report", MessageBoxButton.OK, MessageBoxImage.Information);
						return;
					}

					MessageBoxEx.Show(this, "Error report was not submitted", "Error report", MessageBoxButton.OK, MessageBoxImage.Warning);
				}
			}
		}
		
		/// <summary>
		/// _flipped selects the coordinate mapping in centerOfPressureMovement; _initial keeps
		/// orientation detection active until a frame decides it, and both are reset on Start, with
		/// stopRecording setting _initial again.
		/// </summary>
		private bool _flipped;
		private bool _initial;
		/// <summary>
		/// Batch rate read from the driver in loadDevice, restored after the user recording and
		/// passed to QuickFix.
		/// </summary>
		private int _originalFps;
	}
}
