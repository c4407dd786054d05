/*
 * Drives a sensor device over either one serial port or a set of UDP controllers and turns the raw
 * byte blocks it receives into timestamped frames. Connect derives the byte sizes and the serial
 * timeout from the settings, then either walks the serial handshake (mode check, one reference
 * block, serial number, memory, frames per request) or discovers and checks the network
 * controllers. RunAcquisition then runs the serial polling loop, or starts one thread-pool worker
 * per controller, each writing its own slice of the static shared UdpChannel.FrameBuffer. Every
 * path ends in StoreFrames, which splits a buffer into frames, queues them in PendingFrames and,
 * in batch mode, merges them into fixed-rate frames in BatchFrames. Short serial exchanges go
 * through SynchronizeAction, which opens a port on demand and turns any failure into a default
 * result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BrisaVo.SDK;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Devices.DataPcb;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

/// <summary>
/// Основа для работы с устройством
/// </summary>
[SerializationGuid("804A7988-F26A-4790-8873-356C01E8AEC1")]
[SerializationVersion(1)]
internal sealed class PcbStreamDevice : FrameSourceBase, IDevice, IDisposable, IMemoryDevice
{
	/// <summary>
	/// Started at connect in single-frame mode, or when capture begins; measureTime plus its
	/// elapsed milliseconds gives frame timestamps.
	/// </summary>
	private AcquisitionTimer timer;
	/// <summary>
	/// Index of the batch slot being filled, computed in UpdateBuffer as frame ticks divided by
	/// frameRate.
	/// </summary>
	private long currentIndex;
	/// <summary>
	/// Most recent raw frame; it is reused to build a filler frame when exactly one batch slot is
	/// skipped.
	/// </summary>
	private IDataFrame lastFrame;
	/// <summary>
	/// Accumulates the raw frames that fall into the current batch slot.
	/// </summary>
	private FrameAccumulator bufferedFrame;
	/// <summary>
	/// Despite the name this holds ticks per batch slot, 1E+07 / BatchModeFps; at 25 fps that is
	/// 400000 ticks (40 ms).
	/// </summary>
	private double frameRate;
	/// <summary>
	/// Null until ConnectSerialPort or SynchronizeAction creates it; SynchronizeAction drops the
	/// port again if it created it.
	/// </summary>
	private SerialPort iOPort;
	/// <summary>
	/// Bytes in one frame: sensel count times BytesPerSensel.
	/// </summary>
	private int bytesDataSize;
	/// <summary>
	/// Bytes in one serial reply: bytesDataSize times FramesPerRequest.
	/// </summary>
	private int alwaysCountByte;
	/// <summary>
	/// Replaced by AssignMemoryConnectionType only when its current type does not match the
	/// connection kind.
	/// </summary>
	private DeviceProtocol tempIo;
	private readonly DeviceInfoFactory deviceInfoFactory;
	/// <summary>
	/// Controllers found by ConnectIp; their order sets each controller's slice offset in the
	/// shared frame buffer. FillUdpBuffer clears it at the end, so a new acquisition needs
	/// ConnectIp again.
	/// </summary>
	private DeviceHeader[] ipControllers;
	/// <summary>
	/// Cached device info; once it is non-null, UpdateDeviceInformation no longer talks to the
	/// device.
	/// </summary>
	private IDeviceInfo deviceInfo;
	/// <summary>
	/// Wall-clock base that timer milliseconds and device timestamps are added to.
	/// </summary>
	private DateTime measureTime;
	/// <summary>
	/// Read timeout for data blocks; Connect recomputes it from the settings.
	/// </summary>
	private int serialPortTimeout = 50;

	/// <summary>
	/// Ctor
	/// </summary>
	/// <param name="settings">Настройки устройства</param>
	/// <exception cref="EldedexSerializationException">Если конфигурация устройства имеет null значение</exception>
	public PcbStreamDevice(EldedexSettings settings) : base(settings)
	{
		// The base constructor has already run by now; a null settings object is rejected here,
		// and the state starts at Uninitialized so that Connect accepts it.
		this.settings = settings ?? throw new EldedexSerializationException("Конфигурация устройства не может иметь null значение");
		SetDeviceState(AcquisitionDeviceState.Uninitialized);
		this.deviceInfoFactory = new DeviceInfoFactory();
	}

	/// <summary>
	/// ctor
	/// </summary>
	/// <param name="engine"></param>
	public PcbStreamDevice(PcbStreamDevice engine) : base(engine)
	{
		// Only the device info reference and the file name come from the source; the port, sizes
		// and buffers of this class stay unset until Connect runs.
		this.deviceInfo = engine.deviceInfo;
		this.FileName = engine.FileName;
		this.deviceInfoFactory = new DeviceInfoFactory();
	}

	/// <summary>
	/// ctor
	/// </summary>
	/// <param name="info">Сериализованная информация</param>
	public PcbStreamDevice(MxSerializationInfo info) : base(info)
	{
		// A deserialized instance gets only its factory here; sizes, port and timer are created
		// later by Connect.
		this.deviceInfoFactory = new DeviceInfoFactory();
	}

	/// <summary>
	/// Получить настройки устройства
	/// </summary>
	/// <returns></returns>
	public EldedexSettings GetSettings() => (EldedexSettings)this.settings;

	/// <summary>
	/// Отладочная информация
	/// </summary>
	public Memory _memory { get; private set; }

	/// <inheritdoc/>
	public void Dispose()
	{
		// Disposing is the same as disconnecting: acquisition stops, the port closes and the state
		// returns to Uninitialized.
		this.Disconnect();
	}

	/// <summary>
	/// Errors while closing are logged and not rethrown, so catch blocks can call this without
	/// hiding the exception they are handling.
	/// </summary>
	private void ClosePort()
	{
		try
		{
			if (this.iOPort == null)
			{
				return;
			}

			if (this.iOPort.IsOpen)
			{
				this.iOPort.Close();
			}
		}
		catch (Exception e)
		{
			LogBridge.LogErrorWithException(e, StringPool.GetString(-854581643));
		}
	}

	/// <summary>
	/// Expects iOPort to be set. An already open port counts as success; the write timeout is set
	/// to 100 ms before opening.
	/// </summary>
	private bool TryOpenPort(bool trySilently)
	{
		try
		{
			if (this.iOPort.IsOpen)
				return this.iOPort.IsOpen;
			this.iOPort.WriteTimeout = 100;
			this.iOPort.Open();
			return this.iOPort.IsOpen;
		}
		catch (Exception ex)
		{
			// Silent mode lets ReadLoop retry: any failure becomes false. Otherwise COM port
			// errors are wrapped as E2003 and other errors rethrown.
			if (trySilently)
				return false;
			if (ex.IsComPort())
				throw new DeviceErrorException(ErrorCode.E2003_CONNECT_TO_COM_PORT, new UserMessage(ex.Message));
			throw;
		}
	}

	/// <summary>
	/// Sends the frame count per request and checks that the reply echoes it in its width; a
	/// missing or unparsable reply also fails the comparison and throws.
	/// </summary>
	private void Activate(int modeTargetFrame)
	{
		this.SendingMessageToControllers(SettingsCommandBuilder.FormatIntCommand(modeTargetFrame), 100);
		var response = DeviceParameters.TryCreate(this.ReadAll());
		if (response?.GetWidth() != modeTargetFrame)
		{
			throw new UnexpectedDeviceResponseException("Проблемы при передаче кадров. И пытались задать количество кадров " + this.GetSettings().FramesPerRequest.ToString());
		}
	}

	/// <summary>
	/// Runs one port exchange. Without a port it builds a temporary one from the settings' Port
	/// with 100 ms timeouts. It opens the port only if it was closed and closes it afterwards only
	/// in that case, so nested calls reuse an already open port. Any exception closes the port,
	/// even one that was open before, and yields default(T): null for references, false for bool.
	/// Callers therefore see failure only through that default value.
	/// </summary>
	private T SynchronizeAction<T>(Func<T> func)
	{
		bool portIsNull = this.iOPort == null;
		bool shouldClose = portIsNull || !this.iOPort.IsOpen;
		string portName = null;
		if (portIsNull)
		{
			portName = ((EldedexSettings)Settings).Port;
			if (portName == null)
			{
				throw EldedexException.User("Ожидается подключение по последовательному порту. Информация о порте отсутствует");
			}

			// A temporary port uses the SerialPort defaults for baud rate and framing, not the
			// values ConnectSerialPort takes from the settings.
			this.iOPort = new SerialPort(portName) { ReadTimeout = 100, WriteTimeout = 100 };
		}

		try
		{
			if (shouldClose)
			{
				this.iOPort.Open();
			}

			var result = func();
			if (shouldClose)
			{
				this.ClosePort();
			}

			if (portIsNull)
			{
				this.iOPort = null;
			}

			return result;
		}
		catch (Exception)
		{
			// Пофигу почему не получилось - надо сбрасывать соединение
			this.ClosePort();
			// A port created here is discarded after failure as well, so the next call starts from
			// a fresh temporary port.
			if (portIsNull)
			{
				this.iOPort = null;
			}

			return default(T);
		}
	}

	/// <summary>
	/// Wraps an action so it can share the generic path; a failure inside it is swallowed without
	/// trace to the caller.
	/// </summary>
	private void SynchronizeAction(Action action)
	{
		this.SynchronizeAction(() =>
		{
			action.Invoke();
			return true;
		});
	}

	/// <summary>
	/// Does not wait for data. If nothing has arrived yet it returns null at once, which is why
	/// several callers sleep before calling it.
	/// </summary>
	private string ReadAll()
	{
		while (this.iOPort.BytesToRead > 0)
		{
			string s = this.iOPort.ReadExisting();
			// The first non-blank chunk is returned, and anything else still in the input or
			// output buffer is thrown away so it cannot leak into the next reply.
			if (!string.IsNullOrWhiteSpace(s))
			{
				this.DiscardAll();
				return s;
			}
		}

		return null;
	}

	/// <summary>
	/// Текущий режим
	/// </summary>
	/// <returns></returns>
	internal DeviceParameters ReadDeviceResponse()
	{
		// Returns null when the exchange fails or the reply cannot be parsed.
		return this.SynchronizeAction<DeviceParameters>(GetCurrentMode);
	}

	/// <summary>
	/// Both timeouts stay set on the port after this returns, so the following ReadAll or Read runs
	/// under the same timeout.
	/// </summary>
	private void SendingMessageToControllers(string writeMessage, int timeOut)
	{
		void SetPortTimeout()
		{
			this.iOPort.WriteTimeout = timeOut;
			this.iOPort.Write(writeMessage);
			this.iOPort.ReadTimeout = timeOut;
		}

		this.SynchronizeAction(SetPortTimeout);
	}

	/// <summary>
	/// Передать команду в устройство сформированную по определённой логике
	/// </summary>
	/// <param name="request"></param>
	public bool SendRequest(DeviceParameters request)
	{
		// A null request returns false without touching the port.
		if (request == null)
		{
			return false;
		}

		// Stale input is discarded and a 500 ms read timeout set before the command, so the reply
		// read below belongs to this command.
		this.ResetPort(500);
		string commandString = new SettingsCommandBuilder(request).BuildCommandString();

		// True only when the reply parses as DeviceParameters; port failures also end as false.
		return this.SynchronizeAction(() =>
		{
			this.iOPort.Write(commandString);
			DeviceParameters response = DeviceParameters.TryCreate(this.ReadAll());
			return response != null;
		});
	}

	/// <summary>
	/// Передать команду в устройство
	/// </summary>
	/// <param name="command"></param>
	public bool SendCommand(string command)
	{
		return this.SynchronizeAction(() =>
		{
			this.iOPort.Write(command);
			return DeviceParameters.TryCreate(this.ReadAll()) != null;
		});
	}

	/// <summary>
	/// Clears both directions; if clearing fails the port is closed instead of rethrowing.
	/// </summary>
	private void DiscardAll()
	{
		if (this.iOPort == null)
		{
			return;
		}

		try
		{
			this.iOPort.DiscardInBuffer();
			this.iOPort.DiscardOutBuffer();
		}
		catch (Exception)
		{
			this.ClosePort();
		}
	}

	/// <summary>
	/// Runs inside SynchronizeAction, so with no port it opens and closes a temporary one just to
	/// set the timeout and clear buffers.
	/// </summary>
	private void ResetPort(int delay)
	{
		this.SynchronizeAction(() =>
		{
			this.iOPort.ReadTimeout = delay;
			this.DiscardAll();
		});
	}

	/// <summary>
	/// Серийный номер устройства
	/// </summary>
	/// <returns></returns>
	public string GetSerialNumber()
	{
		// May return null when the device info could not be read.
		this.UpdateDeviceInformation();
		string serialNumber = this.deviceInfo?.SerialNumber;
		return serialNumber;
	}

	/// <summary>
	/// Версия прошивки
	/// </summary>
	/// <returns></returns>
	public string GetFirmwareVersion()
	{
		this.UpdateDeviceInformation();
		return this.deviceInfo?.FirmwareVersion;
	}

	/// <summary>
	/// Получить информацию об устройстве
	/// </summary>
	/// <returns></returns>
	public IDeviceInfo GetDeviceInfo()
	{
		this.UpdateDeviceInformation();
		// Callers get an empty info object rather than null.
		return this.deviceInfo ?? DeviceInfo.Empty();
	}

	/// <summary>
	/// Loads device info only once. If it is still null after a failure, the next call tries again.
	/// </summary>
	private void UpdateDeviceInformation()
	{
		if (this.deviceInfo != null)
		{
			return;
		}

		try
		{
			this.TrySetSerialNumber();
			this.ReadMemory(false);
		}
		catch (UnauthorizedAccessException e)
		{
			LogBridge.LogErrorMessage(e.Message);
		}
		catch (SdkIncompatibilityException sdkIncompatibilityException)
		{
			// An incompatible device gets placeholder info carrying the error message in its first
			// two fields, so later calls return it instead of retrying.
			deviceInfo = new DeviceInfo(sdkIncompatibilityException.Message, sdkIncompatibilityException.Message, 0, 0);
			LogBridge.LogErrorMessage(sdkIncompatibilityException.Message);
		}
		catch (Exception e)
		{
			// COM port errors are dropped silently here; other errors are logged as warnings.
			if (!e.IsComPort())
			{
				LogBridge.LogWarningWithException(e, "Ошибка при получении информации об устройстве");
			}
		}
	}

	/// <summary>
	/// Network devices are skipped and keep their current info. The read goes through
	/// SynchronizeAction, so a failed read hands the factory null.
	/// </summary>
	private void TrySetSerialNumber()
	{
		if (this.GetSettings().IsNetworkDevice())
		{
			return;
		}

		string readSn = this.SynchronizeAction<string>(ReadSerialNumber);
		try
		{
			this.deviceInfo = this.deviceInfoFactory.CreateDeviceInfo(readSn);
		}
		catch (Exception e)
		{
			UserMessage errorMessage = new UserMessage("Ошибка при установке серийного номера.");
			throw new EldedexException(errorMessage, e);
		}
	}

	/// <summary>
	/// Merges raw frames into fixed-rate batch slots. Example: with frameRate 400000, a frame at
	/// 1000000 ticks falls into slot 2. When the slot changes, the accumulated frame of the old
	/// slot is queued.
	/// </summary>
	private void UpdateBuffer(IDataFrame frame)
	{
		var index = (long)(frame.TimeStamp.Ticks / frameRate);
		if (index != currentIndex)
		{
			var frame1 = bufferedFrame.BuildFrame();
			if (frame1 != null)
			{
				QueueFrame(frame1);
				// Exactly one skipped slot gets a filler frame built from the previous and the
				// current raw frame, stamped at the skipped slot's start; larger gaps are not
				// filled.
				if (index - currentIndex == 2 && this.DroppedCount < this.FrameCount)
				{
					this.bufferedFrame = new FrameAccumulator(this.settings.DeviceSize, (long)((index - 1) * frameRate));
					this.bufferedFrame.Accumulate(this.lastFrame);
					this.bufferedFrame.Accumulate(frame);
					var newFrame = this.bufferedFrame.BuildFrame();
					QueueFrame(newFrame);
				}
			}

			// The new accumulator is stamped at the slot's start: slot 2 at 400000 ticks per slot
			// starts at 800000.
			bufferedFrame = new FrameAccumulator(this.settings.DeviceSize, (long)(index * frameRate));
			currentIndex = index;
		}

		bufferedFrame.Accumulate(frame);
		this.lastFrame = frame;
	}

	/// <summary>
	/// Bounded queue under a lock on the queue itself; past BatchModeBufferSize the oldest frame is
	/// dropped.
	/// </summary>
	private void QueueFrame(IDataFrame frame)
	{
		lock (BatchFrames)
		{
			BatchFrames.Enqueue(frame);
			if (BatchFrames.Count > GetSettings().BatchModeBufferSize)
			{
				BatchFrames.Dequeue();
			}
		}

		// Incremented for every batch frame queued, fillers included; UpdateBuffer compares it
		// with FrameCount.
		DroppedCount++;
	}

	/// <summary>
	/// Splits a buffer into frameLen / bytesDataSize frames and spreads their timestamps evenly
	/// from date1 towards date2. Example: three frames, date1 0, date2 300 gives times 0, 100 and
	/// 200. Equal dates give every frame the same time. Leftover bytes beyond the last whole frame
	/// are ignored.
	/// </summary>
	private void StoreFrames(byte[] buffer, int frameLen, long date1, long date2)
	{
		int k = 0;
		int frameCount;
		long tempTicks = date1;
		int deltaCount = frameLen / this.bytesDataSize;
		if (deltaCount == 0)
			return;

		var deltaTicks = (date2 - date1) / deltaCount;
		var size = this.settings.DeviceSize;
		var framePointCount = size.Width * size.Height;
		var count = 0;
		do
		{
			var rmsValues = new ushort[framePointCount];
			if (GetSettings().BytesPerSensel == 2)
			{
				// Only the high byte of each frame's first sensel is cut to its low four bits; the
				// other sensels are not masked. The caller's buffer is changed in place.
				buffer[k + 1] = (byte)(buffer[k + 1] & 15);
				frameCount = 0;
				for (int i1 = k; frameCount < framePointCount; i1 += 2)
				{
					// BitConverter reads two bytes in the machine's byte order, which is
					// little-endian on the usual platforms.
					rmsValues[frameCount] = BitConverter.ToUInt16(buffer, i1);
					++frameCount;
				}
			}
			else
			{ 
				// Array.Copy widens each byte into a ushort, so one-byte sensels keep their value
				// unchanged.
				Array.Copy(buffer, k, rmsValues, 0, framePointCount); 
			}

			var readyFrame =
				new Frame(size, rmsValues, new DateTime(tempTicks), new GainDelay
												  {
													  Gain = this.GetSettings().Gain,
													  Delay = this.GetSettings().Delay
												  });

			lock (this.PendingFrames)
			{
				this.PendingFrames.Enqueue(readyFrame);
				// At most 2000 raw frames are kept; the oldest is dropped first.
				if (PendingFrames.Count > 2000)
				{
					this.PendingFrames.Dequeue();
				}
			}

			// Counts every raw frame, including frames later dropped from PendingFrames.
			++this.FrameCount;
			if (GetSettings().ReadingMode == EldedexReadingMode.Batch)
			{
				this.UpdateBuffer(readyFrame);
			}

			tempTicks += deltaTicks;
			k += this.bytesDataSize;
			++count;
		}
		while (count < deltaCount);
	}

	/// <inheritdoc/>
	protected override void RunAcquisition()
	{
		// Only EldedexException is turned into the Error state plus an error report; other
		// exceptions leave this method.
		try
		{
			if (this.GetSettings().IsNetworkDevice())
			{
				this.FillUdpBuffer();
			}
			else
			{
				this.ReadLoop();
			}
		}
		catch (EldedexException e)
		{
			SetDeviceState(AcquisitionDeviceState.Error);
			OnError(e);
		}
	}

	/// <summary>
	/// Loops while the device is Started. A false from SaveFrameIfNotTimeOut means ReadCycle ended
	/// normally and the loop stops. A failed open or a true result counts as one failure. Failures
	/// more than 4 s apart reset the count. The sixth failure within that window throws, and the
	/// pause grows as 120 ms times the count: 120, 240 ... 600 ms.
	/// </summary>
	private void ReadLoop()
	{
		Func<bool> readFailed = this.SaveFrameIfNotTimeOut;
		int failures = 0;
		DateTime lastFailure = DateTime.Now;
		while (this.DeviceState == AcquisitionDeviceState.Started)
		{
			if (this.TryOpenPort(true) && !readFailed())
			{
				break;
			}

			if (lastFailure.AddSeconds(4.0) < DateTime.Now)
			{
				failures = 0;
			}

			lastFailure = DateTime.Now;
			failures++;
			if (failures > 5)
			{
				var userMessage = new UserMessage(StringPool.GetString(-854583189) + this.iOPort.PortName + StringPool.GetString(-854581538));
				throw new DeviceErrorException(userMessage);
			}

			Thread.Sleep(120 * failures);
		}
	}

	/// <summary>
	/// One buffer of alwaysCountByte bytes is reused for every request. Each round writes the poll
	/// command and reads until the block is full, or until a read returns nothing and no bytes are
	/// pending after 10 ms.
	/// </summary>
	private void ReadCycle()
	{
		try
		{
			byte[] buffer = new byte[this.alwaysCountByte];
			long currentTicks = 0;
			// measureTime is reset when capture starts, so the first block's time span begins now.
			if (this.DeviceState == AcquisitionDeviceState.Started)
			{
				this.timer.ElapsedMilliseconds();
				this.timer.Start();
				this.measureTime = DateTime.Now;
				currentTicks = this.measureTime.AddMilliseconds(this.timer.ElapsedMilliseconds()).Ticks;
			}

			// Reads in this cycle use the timeout Connect derived from the frame count and Delay.
			this.iOPort.ReadTimeout = this.serialPortTimeout;
			while (this.DeviceState == AcquisitionDeviceState.Started)
			{
				int dataRead = 0;
				this.SendingMessageConnectionToControllers();
				while (dataRead < this.alwaysCountByte)
				{
					int num = 0;
					try
					{
						// A read timeout counts as zero bytes; the check below then decides
						// whether to keep waiting.
						num = this.iOPort.BaseStream.Read(buffer, dataRead, this.alwaysCountByte - dataRead);
					}
					catch (TimeoutException)
					{
					}

					dataRead += num;
					if (num <= 0 && dataRead < this.alwaysCountByte)
					{
						Thread.Sleep(10);
						if (this.iOPort.BytesToRead <= 0)
							break;
					}
				}

				// A short block, or bytes left over after a full one, is logged as E2002 and
				// dropped. currentTicks is not advanced, so the next stored block spans the lost
				// time as well.
				if (dataRead < this.alwaysCountByte || this.iOPort.BytesToRead > 0)
				{
					Exception e = new DeviceErrorException(ErrorCode.E2002, $"Частичное чтение массива. Считано {dataRead} байт(а)" +
						$"с желаемых {this.alwaysCountByte} байт; есть {this.iOPort.BytesToRead} байт(а) для чтения");
					LogBridge.LogErrorException(e);
				}
				else
				{
					// Frames of the block are spread between the previous block's end and now.
					long dateEndPackage = this.measureTime.AddMilliseconds(this.timer.ElapsedMilliseconds()).Ticks;
					this.StoreFrames(buffer, dataRead, currentTicks, dateEndPackage);
					currentTicks = dateEndPackage;
				}
			}
		}
		finally
		{
			// The timer stops however the cycle ends, including by exception.
			this.timer.Stop();
		}
	}

	/// <summary>
	/// Sent before every data block read: by ReadCycle, GetOneFrame and CreateInMemoryPhantom.
	/// </summary>
	private void SendingMessageConnectionToControllers()
	{
		this.iOPort.Write("n0.0.A*");
	}

	/// <summary>
	/// Добавление соединения с устройством.
	/// </summary>
	public override void Connect()
	{
		// The connection object is chosen before base.Connect. A network device left in Error may
		// reconnect; any other state except Uninitialized is rejected.
		this.AssignMemoryConnectionType();
		base.Connect();
		EldedexException ex;
		try
		{
			if (this.GetSettings().IsNetworkDevice() && DeviceState == AcquisitionDeviceState.Error)
			{
				this.SetDeviceState(AcquisitionDeviceState.Uninitialized);
			}

			if (DeviceState != AcquisitionDeviceState.Uninitialized)
			{
				throw new ImproperDeviceStateException(DeviceState);
			}

			// Example: 16×16 sensels at 2 bytes each is 512 bytes per frame; with FramesPerRequest
			// 4 one reply is 2048 bytes.
			this.bytesDataSize = AreaMath.CountElements(this.GetSettings().DeviceSize) * this.GetSettings().BytesPerSensel;
			this.alwaysCountByte = this.bytesDataSize * this.GetSettings().FramesPerRequest;
			// Integer arithmetic: 4 frames × 256 sensels × Delay 100 = 102400; divided by 10000
			// gives 10, plus 50 makes a 60 ms timeout.
			this.serialPortTimeout = this.GetSettings().FramesPerRequest * AreaMath.CountElements(this.settings.DeviceSize) * this.GetSettings().Delay / 10000 + 50;
			if (this.GetSettings().IsNetworkDevice())
			{
				this.ConnectIp();
			}
			else
			{
				this.ConnectSerialPort();
			}
		}
		catch (Exception e)
		{
			// Any failure is wrapped as EldedexException with a user message. The failure is logged
			// and reported, the port is closed and the exception is rethrown. The state goes back
			// to Uninitialized so Connect can be retried.
			ex = e as EldedexException ?? new EldedexException(ErrorCode.E1000, e.Message, e);
			if (ex.UserMessage == null)
			{
				ex.UserMessage = new UserMessage("Проблемы при подключении к устройству");
			}

			LogBridge.LogErrorWithException(ex , "Ошибка при подключении");
			SetDeviceState(AcquisitionDeviceState.Uninitialized);
			OnError(ex);
			this.ClosePort();
			throw ex;
		}

		// Runs only after a successful connect: batch state is cleared, so slot indexes start
		// again at 0.
		this.InitializeTemporaryFields();
		this.currentIndex = 0;
		this.lastFrame = null;
		this.bufferedFrame = new FrameAccumulator(this.settings.DeviceSize, 0);
		// Ticks per batch slot; 25 fps gives 400000.
		this.frameRate = 1E+07 / this.GetSettings().BatchModeFps;
		SetDeviceState(AcquisitionDeviceState.Initialized);
	}

	/// <summary>
	/// Инициализация ввода.
	/// </summary>
	private void AssignMemoryConnectionType()
	{
		// Network devices use DefaultBaseComponent and serial devices DefaultCalibration; an
		// instance of the right type is kept.
		if (this.GetSettings().IsNetworkDevice())
		{
			if (!(this.tempIo is DefaultBaseComponent))
			{
				this.tempIo = new DefaultBaseComponent();
			}
		}
		else
		{
			if (!(this.tempIo is DefaultCalibration))
			{
				this.tempIo = new DefaultCalibration();
			}
		}
	}

	/// <summary>
	/// Сброс таймера получения кадров.
	/// </summary>
	private void InitializeTemporaryFields()
	{
		// A new timer is made on each connect. Single-frame mode starts it now because ReadOne
		// stamps frames with measureTime plus elapsed time; streaming modes start it when capture
		// begins.
		this.timer = new PrecisionTimer2();
		if (this.GetSettings().ReadingMode == EldedexReadingMode.SingleFrame)
		{
			this.timer.Start();
			this.measureTime = DateTime.Now;
		}
	}

	/// <summary>
	/// The handshake order matters. Stale data is flushed and unexpected input rejected, the mode
	/// is checked, one reference block is consumed, then the serial number is read. ReadMemory
	/// needs that device info, and Activate sets the frames per request last.
	/// </summary>
	private void ConnectSerialPort()
	{
		ClosePort();

		if (StringExtensions.IsNullOrEmptyString(this.GetSettings().Port))
		{
			throw new EldedexException(ErrorCode.E2003_CONNECT_TO_COM_PORT, "Порт закрыт или не существует");
		}

		this.iOPort = new SerialPort(this.GetSettings().Port, this.GetSettings().BaudRate, this.GetSettings().ParityType, this.GetSettings().DataBits, this.GetSettings().StopBitsType)
					  { WriteBufferSize = this.GetSettings().WriteBufferSize };
		// A zero or negative ReadBufferSize leaves the SerialPort default.
		if (this.GetSettings().ReadBufferSize > 0)
		{
			this.iOPort.ReadBufferSize = this.GetSettings().ReadBufferSize;
		}

		this.TryOpenPort(false);
		// Clears anything already buffered; the port is open now, so SynchronizeAction keeps it
		// open.
		this.ResetPort(100);
		Thread.Sleep(100);
		// Data arriving within 100 ms without a request means the device is sending on its own,
		// and the connect is refused.
		if (this.iOPort.BytesToRead > 0)
		{
			throw new UnexpectedDeviceResponseException("После открытия соединения с устройством, на порту пришли данные, которые не могут быть обработаны. Пока-что, не обработанные данные, информируем об ошибке. Попробуйте переподключиться.");
		}

		//// Чтение текущего состояния устройства
		this.ReadCurrentMode();
		// Consumes one full data block right after the mode check so that it cannot mix with later
		// replies.
		this.CreateInMemoryPhantom();
		// Must run before the memory check below, which reads the serial number and firmware from
		// deviceInfo.
		this.TrySetSerialNumber();
		////финальная проверка
		this.ReadMemory(true);
		// Sets how many frames one poll returns; ReadCycle and GetOneFrame expect that many in
		// each reply.
		this.Activate(this.GetSettings().FramesPerRequest);
	}

	/// <summary>
	/// Sends the memory command, waits 100 ms because ReadAll does not wait, and parses the reply.
	/// A device listed in MemoryCache by serial number has ParameterA, ParameterC, Reserve and
	/// ParameterB replaced from the table, keeping the device's own counter.
	/// </summary>
	private void ReadMemory(bool incrementCounter)
	{
		var parseContext = new MemoryParseContext();
		string memoryCommand = MemoryCommands.GetMemoryCommand();
		string pr = SynchronizeAction(() =>
		{
			this.iOPort.Write(memoryCommand);
			Thread.Sleep(100);
			return this.ReadAll();
		});

		this._memory = MemoryParser.Parse(pr, parseContext);

		// эта проверка установит правильные константы памяти для конкретного устройства
		// по его серийному номеру
		var productId = this._memory.ParameterA + 20;
		// An unknown or missing serial number looks up the empty string.
		var serialNumber = this.deviceInfo?.SerialNumber ?? string.Empty;
		if (MemoryCache.GetKnownDevices().ContainsKey(serialNumber))
		{
			var memoryValue = MemoryCache.GetKnownDevices()[serialNumber];
			var value = new Memory(
				memoryValue.ParameterA,
				memoryValue.ParameterC,
				this._memory.Counter,
				memoryValue.Reserve, memoryValue.ParameterB);
			this._memory = value;
		}

		// Rejects the device only when ParameterC is positive and none of ParameterC, the serial
		// number or the firmware version matches the build attributes.
		if (this._memory.ParameterC > 0 && !AssemblyAttributes.MatchesBuildFlag(this._memory.ParameterC) &&
			!AssemblyAttributes.MatchesBuildFlag(this.deviceInfo.SerialNumber) && !AssemblyAttributes.HasSecondaryAttributeValue(this.deviceInfo.FirmwareVersion))
		{
			var ex = "Устройство не может обслуживаться приложением";
			throw new SdkIncompatibilityException(ex) { UserMessage = new UserMessage(ex) };
		}

		// During connect the device's memory counter is written back as counter + 1.
		if (incrementCounter)
		{
			string increaseReadMemoryCounter = MemoryCommands.SetCounterCommand(this._memory.Counter + 1, parseContext);
			this.SendingMessageToControllers(increaseReadMemoryCounter, 100);
		}

		// productId was taken before the table replacement, so ProductId is the parsed ParameterA
		// (e.g. 7 → 27 → 7), while ParameterB may come from the table.
		this.deviceInfo.ProductId = productId - 20;
		this.deviceInfo.ParameterB = this._memory.ParameterB;
	}

	/// <summary>
	/// Builds a command from the current settings with 'n' set to 1 and sends it.
	/// </summary>
	private void ReadCurrentMode()
	{
		var newMessageForControllers = new SettingsCommandBuilder(this.GetSettings());
		newMessageForControllers.ApplySettingChar('n', 1);
		string command = newMessageForControllers.BuildCommandString();
		this.SendingMessageToControllers(command, 100);
		var answer = DeviceParameters.TryCreate(this.ReadAll());

		string messageFormat = $"Задаваемые режимы: Delay - {this.GetSettings().Delay}, " + $"Gain - {this.GetSettings().Gain}, " + $"Mmode - {this.GetSettings().Mmode}";

		// The reply must carry the settings' Delay in GetGain, the settings' Gain in GetHeight,
		// and 1 in GetWidth.
		if (answer.GetGain() != this.GetSettings().Delay || answer.GetHeight() != this.GetSettings().Gain || answer.GetWidth() != 1)
		{
			throw new UnexpectedDeviceResponseException(messageFormat);
		}

		// The mode is checked only when the settings specify one.
		if (this.GetSettings().Mmode != Mmode.Undefined && answer.GetMode() != this.GetSettings().Mmode)
		{
			throw new UnexpectedDeviceResponseException(messageFormat);
		}
	}

	/// <summary>
	/// Создаём базовый фантом в памяти
	/// </summary>
	private void CreateInMemoryPhantom()
	{
		// Reads exactly one frame's bytes into a local array with a 500 ms timeout; a timeout
		// becomes E2004 naming the port.
		var initialFrame = new byte[this.bytesDataSize];
		var currentFramePos = 0;
		try
		{
			this.SendingMessageConnectionToControllers();
			this.iOPort.ReadTimeout = 500; 
			// копируем эталон
			do
			{
				int frameRead = this.iOPort.Read(initialFrame, 0, this.bytesDataSize - currentFramePos);
				currentFramePos += frameRead;
			} while (currentFramePos < bytesDataSize);
		}
		catch (TimeoutException)
		{
			throw new EldedexException(ErrorCode.E2004, $"Чтение обучения в блоке памяти. (Port: {this.iOPort.PortName})");
		}
	}

	/// <inheritdoc/>
	public void Disconnect()
	{
		// The timer is null before the first connect, hence the null check; ClosePort also accepts
		// a null port.
		this.Stop();
		this.ClosePort();
		this.timer?.Stop();
		SetDeviceState(AcquisitionDeviceState.Uninitialized);
	}

	/// <inheritdoc/>
	public IDataFrame ReadOne()
	{
		// Single-frame reading needs an Initialized device and SingleFrame mode. Any failure
		// resets the state to Uninitialized and returns null, so the caller must connect again.
		try
		{
			if (DeviceState != AcquisitionDeviceState.Initialized)
			{
				throw new EldedexException("Режим чтения одного кадра работает только при инициализированном устройстве");
			}

			if (GetSettings().ReadingMode != EldedexReadingMode.SingleFrame)
			{
				throw new EldedexException("Для корректной работы устройства, выберите в конфигурации устройства режим получения одного кадра");
			}

			var frame = this.GetOneFrame();
			return this.ProcessFrame(frame);
		}
		catch (Exception e)
		{
			SetDeviceState(AcquisitionDeviceState.Uninitialized);
			OnError(e);
		}

		return null;
	}

	/// <summary>
	/// Polls once and reads one reply of alwaysCountByte bytes the same way ReadCycle does. Port
	/// errors close the port, reset the state and return null. A short block or leftover bytes only
	/// report an error and keep the connection.
	/// </summary>
	private IDataFrame GetOneFrame()
	{
		// Counters restart for each single read.
		this.FrameCount = 0;
		this.DroppedCount = 0;
		byte[] buffer = new byte[alwaysCountByte];
		this.SendingMessageConnectionToControllers();
		int dataRead = 0;
		try
		{
			this.iOPort.ReadTimeout = serialPortTimeout;
		}
		catch (Exception e)
		{
			this.ClosePort();
			this.SetDeviceState(AcquisitionDeviceState.Uninitialized);
			this.OnError(e);
			return null;
		}

		while (dataRead < alwaysCountByte)
		{
			int num = 0;
			try
			{
				num = this.iOPort.Read(buffer, dataRead, alwaysCountByte - dataRead);
			}
			catch (TimeoutException)
			{
			}
			catch (Exception e)
			{
				this.ClosePort();
				this.SetDeviceState(AcquisitionDeviceState.Uninitialized);
				this.OnError(e);
				return null;
			}

			dataRead += num;
			if (num <= 0 && dataRead < alwaysCountByte)
			{
				Thread.Sleep(10);
				try
				{
					if (this.iOPort.BytesToRead <= 0)
					{
						break;
					}
				}
				catch (Exception)
				{
					this.ClosePort();
					SetDeviceState(AcquisitionDeviceState.Uninitialized);
					OnError(new UnexpectedDeviceResponseException());
					return null;
				}
			}
		}

		if (dataRead != alwaysCountByte)
		{
			OnError(new UnexpectedDeviceResponseException());
			return null;
		}

		try
		{
			if (this.iOPort.BytesToRead > 0)
			{
				OnError(new UnexpectedDeviceResponseException());
				return null;
			}
		}
		catch (Exception e)
		{
			this.ClosePort();
			this.SetDeviceState(AcquisitionDeviceState.Uninitialized);
			this.OnError(e);
			return null;
		}

		// All frames of the reply get the same timestamp; with no timer, measureTime itself is
		// used.
		long endTime = this.measureTime.AddMilliseconds(timer?.ElapsedMilliseconds() ?? 0L).Ticks;
		this.StoreFrames(buffer, dataRead, endTime, endTime);

		// With several frames per request only the last is returned; the earlier ones stay in
		// PendingFrames.
		return this.PendingFrames.Last();
	}

	/// <inheritdoc/>
	public override void GetObjectData(MxSerializationInfo info)
	{
		// Writes a fixed type and an empty port, whatever the actual connection settings are.
		base.GetObjectData(info);
		info.AddValue("Type", "SerialPort");
		info.AddValue("Port", string.Empty);
	}

	/// <summary>
	/// Resets the static UdpChannel state shared by all workers before any worker starts. Each
	/// channel covers a slice starting at the sum of the earlier channels' sizes: two channels of
	/// 256 bytes start at 0 and 256.
	/// </summary>
	private void FillUdpBuffer()
	{
		UdpChannel.Active = UdpChannel.ReceiveState.Armed;
		UdpChannel.FrameBuffer = new byte[this.bytesDataSize];
		UdpChannel.PreviousFrameTimeStamp = 0;
		UdpChannel.LastFrameTimeStamp = 0;
		UdpChannel.BusyStatusMessage = string.Empty;

		int start = 0;
		var sockets = new UdpChannel[this.ipControllers.Length];
		for (var i = 0; i < sockets.Length; i++)
		{
			sockets[i] = new UdpChannel(
				this.ipControllers[i],
				start,
				(byte)GetSettings().BytesPerSensel,
				i);

			start += sockets[i].alwaySize;
		}

		// Workers measure their start delay from this moment.
		UdpChannel.MeasureTime = DateTime.Now;

		foreach (var socket in sockets)
		{
			ThreadPool.QueueUserWorkItem(ReadFrameOverUdp, socket);
		}

		// Waits until every channel reports a received packet, for at most 4 × channels × 50 × 10
		// ms; with 3 channels that is about 6 s.
		bool looperStart = false;
		for (int i = 0; i < 4 * sockets.Length && looperStart == false; i++)
		{
			for (int j = 0; j < 50; j++)
			{
				looperStart = sockets.Count(x => x.isReceived) == sockets.Length;
				if (looperStart)
				{
					break;
				}

				Thread.Sleep(10);
			}
		}

		// If the channels are not all ready, the device goes to Error unless an overload was
		// already reported.
		if (looperStart == false && !(this.LastError is DeviceOverloadException))
		{
			this.SetDeviceState(AcquisitionDeviceState.Error);
			this.OnError(new DeviceNotReadyException("В процессе изменения настроек - устройство оказалось не готово к работе."));
			UdpChannel.Active = UdpChannel.ReceiveState.Stop;
		}

		// Keep-alive message sent to a controller silent for more than 10 s, at most every 0.5 s.
		var message = Encoding.ASCII.GetBytes(ModeStringCodec.FormatOptionalIndex(null));
		int socketCount = sockets.Length;
		// Processed mode runs its own loop; raw mode only watches liveness here while the workers
		// fill the buffer.
		if (GetSettings().UdpMode == UdpStreamingMode.Processed)
		{
			this.FillUdpBufferProcessed(sockets);
		}
		else
		{
			string lostAddresses = string.Empty;
			while (this.DeviceState == AcquisitionDeviceState.Started && UdpChannel.Active == UdpChannel.ReceiveState.Capture)
			{
				// уведомить все устройства
				for (var i = 0; i < socketCount; i++)
				{
					DateTime now = DateTime.Now;
					TimeSpan timeSpan = now.Subtract(sockets[i].lastResponseTime);
					if (timeSpan.TotalSeconds > 10.0)
					{
						timeSpan = now.Subtract(sockets[i].notificationTime);
						if (timeSpan.TotalSeconds > 0.5)
						{
							sockets[i].socket.Send(message, message.Length);
							sockets[i].notificationTime = DateTime.Now;
						}
					}

					// A controller with no saved data for longer than the configured delay is
					// added to the lost list; that sets Failure and ends the loop.
					timeSpan = now.Subtract(sockets[i].lastSaveFrame);
					if (timeSpan.TotalSeconds > SdkConfig.Udp.AllowedDelayFromLastReceivedInSeconds)
					{
						lostAddresses = lostAddresses + sockets[i].ipEndPoint.Address.ToString() + ":";
					}
				}

				if (lostAddresses != string.Empty)
				{
					UdpChannel.Active = UdpChannel.ReceiveState.Failure;
					this.OnError(new UnexpectedDeviceResponseException(StringPool.GetString(-854582696) + lostAddresses + "Нажмите \"Сброс тех. состояния в UDP\"."));
				}
				else
				{
					Thread.Sleep(100);
				}
			}
		}

		// Runs whichever branch ran above.
		this.timer.Stop();

		if (UdpChannel.Active == UdpChannel.ReceiveState.Failure)
		{
			this.SetDeviceState(AcquisitionDeviceState.Error);
			// A generic error is raised only if no more specific one was recorded.
			if (!(this.LastError is UnexpectedDeviceResponseException) && !(this.LastError is DeviceOverloadException))
			{
				this.OnError(new UnexpectedDeviceResponseException(StringPool.GetString(-854582732)));
			}
		}
		else
		{
			// Finish message sent in up to three rounds 100 ms apart to controllers not yet
			// relaxed; workers set relax on ChangeMode or ValidityCheck packets.
			var finish = Encoding.ASCII.GetBytes(ModeStringCodec.GetBaseLabel());
			bool devicesAreRelax = false;
			bool disconnected = false;

			// завершение сбора кадров пакета
			for (int attempt = 0; attempt < 3 && !devicesAreRelax; attempt++)
			{
				devicesAreRelax = true;
				for (int i = 0; i < sockets.Length; i++)
				{
					if (!sockets[i].relax)
					{
						// A socket that is no longer connected is treated as relaxed and marks the
						// session as disconnected.
						if (sockets[i].socket.Client.Connected)
						{
							sockets[i].socket.Send(finish, finish.Length);
							devicesAreRelax = false;
						}
						else
						{
							sockets[i].relax = true;
							disconnected = true;
						}
					}
				}

				Thread.Sleep(100);
			}

			// The normal finish reports a null error and returns to Uninitialized. This happens
			// only when every socket was ready and none was found disconnected.
			if (!disconnected && looperStart)
			{
				this.SetDeviceState(AcquisitionDeviceState.Uninitialized);
				this.OnError(null);
			}

			// IllegalPacket carries the addresses the workers appended to BusyStatusMessage.
			if (UdpChannel.Active == UdpChannel.ReceiveState.IllegalPacket)
			{
				this.SetDeviceState(AcquisitionDeviceState.Error);
				this.OnError(new UnexpectedDeviceResponseException(StringPool.GetString(-854582763) + UdpChannel.BusyStatusMessage + StringPool.GetString(-854582591)));
			}
		}

		// Closing a socket makes a worker's pending Receive fail, which its handlers turn into
		// ForceStop or Failure; close errors here are ignored.
		for (int i = 0; i < sockets.Length; i++)
		{
			try
			{
				sockets[i].socket.Close();
			}
			catch
			{
			}
		}

		this.ipControllers = null;
	}

	/// <summary>
	/// Emits frames from the shared buffer at the batch rate, repeating the latest content when
	/// nothing new arrived, and checks each controller's liveness.
	/// </summary>
	private void FillUdpBufferProcessed(UdpChannel[] sockets)
	{
		// Ticks per output frame: 20 fps gives 500000 (50 ms).
		var stepBetweenFrameReceiving = (long)Math.Truncate(1E+07 / this.GetSettings().BatchModeFps);
		// Evaluated once before the loop, so frames are emitted only if every channel had received
		// data when this method started.
		bool allReceived = sockets.All(x => x.isReceived);
		while (this.DeviceState == AcquisitionDeviceState.Started && UdpChannel.Active == UdpChannel.ReceiveState.Capture)
		{
			if (allReceived)
			{
				DateTime now = DateTime.Now;
				// FrameShift, the measured delay between device time and arrival, is subtracted so
				// frames are due relative to arrival time.
				long totalElapsedTime = now.Ticks - UdpChannel.LastFrameTimeStamp - UdpChannel.FrameShift;
				// Frames become due only after the shift has been measured or more than 1E+06
				// ticks (0.1 s) have passed.
				if (!UdpChannel.FirstFrameEvaluated)
				{
					// сигнализируем что смещение фреймов уже вычислено
					UdpChannel.FirstFrameEvaluated = totalElapsedTime > 1E+06;
				}

				// если вышел временной предел - дублируем кадр
				if (UdpChannel.FirstFrameEvaluated && totalElapsedTime > stepBetweenFrameReceiving)
				{
					// перекинуть предыдущий кадр
					UdpChannel.PreviousFrameTimeStamp = UdpChannel.LastFrameTimeStamp;
					// вычислить, когда должен приехать следующий кадр
					UdpChannel.LastFrameTimeStamp += stepBetweenFrameReceiving;
					// Lock on the shared buffer serializes this StoreFrames with the workers'
					// writes to the same buffer.
					lock (UdpChannel.FrameBuffer)
					{
						this.StoreFrames(UdpChannel.FrameBuffer, bytesDataSize, UdpChannel.PreviousFrameTimeStamp, UdpChannel.LastFrameTimeStamp);
					}
				}
			}

			string lostAddresses = string.Empty;
			var message = Encoding.ASCII.GetBytes(ModeStringCodec.FormatOptionalIndex(null));

			// уведомить все устройства
			for (var i = 0; i < sockets.Length; i++)
			{
				DateTime now = DateTime.Now;
				TimeSpan timeSpan = now.Subtract(sockets[i].lastResponseTime);
				// Same keep-alive rule as raw mode: after 10 s of silence, resend every 0.5 s.
				if (timeSpan.TotalSeconds > 10.0)
				{
					timeSpan = now.Subtract(sockets[i].notificationTime);
					if (timeSpan.TotalSeconds > 0.5)
					{
						sockets[i].socket.Send(message, message.Length);
						sockets[i].notificationTime = DateTime.Now;
					}
				}

				bool lost;
				// Uncompressed controllers count as lost after 1 s without data. Compression_1
				// controllers count as lost only after 15 s without any response, since they may
				// legitimately send no data.
				switch (sockets[i].selectedDelta)
				{
					case CompressionMode.Uncompressed:
						timeSpan = now.Subtract(sockets[i].lastSaveFrame);
						lost = timeSpan.TotalSeconds > 1.0;
						break;

					case CompressionMode.Compression_1:
						timeSpan = now.Subtract(sockets[i].lastResponseTime);
						lost = timeSpan.TotalSeconds > 15.0;
						// A compressed controller silent for 0.5 s, not yet skipped and not marked
						// received has its slice zeroed once, and frame timing is allowed to
						// start.
						if (!lost && !sockets[i].skipFrame && now.Subtract(sockets[i].lastSaveFrame).TotalSeconds > 0.5 && !sockets[i].isReceived)
						{
							Array.Clear(UdpChannel.FrameBuffer, sockets[i].currentPosition, sockets[i].alwaySize);
							sockets[i].skipFrame = true;
							UdpChannel.FirstFrameEvaluated = true;
						}

						break;

					default:
						throw new NotSupportedException($"{sockets[i].selectedDelta} - не поддерживается");
				}

				if (lost)
				{
					lostAddresses = lostAddresses + sockets[i].ipEndPoint.Address?.ToString() + Environment.NewLine;
				}
			}

			if (lostAddresses != string.Empty)
			{
				UdpChannel.Active = UdpChannel.ReceiveState.Failure;
				this.OnError(new UnexpectedDeviceResponseException("Времена получения пакетов не совпадают" + Environment.NewLine + lostAddresses + "Нажмите \"Сброс тех. состояния в UDP\"."));
			}
			else
			{
				// Step in milliseconds; the 10 ms pause applies only when frames are further apart
				// than 10 ms (below 100 fps), otherwise the loop spins.
				var div = stepBetweenFrameReceiving / 10000.0;
				if (div > 10.0)
				{
					// немного притормаживаем
					Thread.Sleep(10);
				}
			}
		}
	}

	/// <summary>
	/// Приём данных от одного контроллера
	/// </summary>
	/// <param name="state">Socket info</param>
	// поток на каждое отдельное устройство
	private void ReadFrameOverUdp(object state)
	{
		// Runs on a pool thread, one per controller; the priority change applies to that pool
		// thread.
		Thread.CurrentThread.Priority = this.GetSettings().DevicePriority;
		var socketWork = (UdpChannel)state;
		// Milliseconds since FillUdpBuffer set MeasureTime; it is sent to the controller in the
		// start command.
		var delay = (long)Math.Truncate(DateTime.Now.Subtract(UdpChannel.MeasureTime).TotalMilliseconds);
		var connection = Encoding.ASCII.GetBytes(ModeStringCodec.FormatUdpMode(GetSettings().UdpMode, 0, delay, 30));
		// Connecting the UdpClient fixes the remote endpoint for Send; Receive still reports the
		// actual sender, which is checked per packet.
		socketWork.socket.Connect(socketWork.ipEndPoint);

		//// устройство получило команду и не смогло распознать
		if (socketWork.socket.Send(connection, connection.Length) != connection.Length)
		{
			// A partial send of the start command puts the device into Error.
			this.SetDeviceState(AcquisitionDeviceState.Error);
			this.OnError(new SocketException());
			return;
		}

		// Compression applies only when the controller reports compression type 1 and processed
		// mode is selected.
		CompressionMode gcdMode = this.ipControllers[socketWork.blockId].GetCompressionType() == 1 && this.GetSettings().UdpMode == UdpStreamingMode.Processed
												  ? CompressionMode.Compression_1
												  : CompressionMode.Uncompressed;

		// The timeout stays on the socket for all later receives: 2 s uncompressed, 30 s
		// compressed.
		int receiveTimeout;
		switch (gcdMode)
		{
			case CompressionMode.Uncompressed:
				receiveTimeout = 2000;
				break;
			case CompressionMode.Compression_1:
				receiveTimeout = 30000;
				break;
			default:
				throw new NotSupportedException();
		}

		// Filled in by Receive with the sender's address.
		IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);
		byte[] receiveBytes;
		try
		{
			// A failed first receive marks the whole session as failed.
			socketWork.socket.Client.ReceiveTimeout = receiveTimeout;
			receiveBytes = socketWork.socket.Receive(ref endPoint);
		}
		catch (SocketException)
		{
			UdpChannel.Active = UdpChannel.ReceiveState.Failure;
			return;
		}
		catch (ObjectDisposedException)
		{
			UdpChannel.Active = UdpChannel.ReceiveState.Failure;
			return;
		}
		// The first packet drives the shared state. The worker that finds Armed moves it to
		// Capture, restarts the timer and stores an initial frame from the buffer as it stands.
		switch (UdpChannel.Active)
		{
			// From Relax the state moves to Start, which is not Capture, so the read loop handles
			// this one packet and then ends.
			case UdpChannel.ReceiveState.Relax:
				UdpChannel.Active = UdpChannel.ReceiveState.Start;
				UdpChannel.PreviousFrameTimeStamp = DateTime.Now.Ticks;
				UdpChannel.LastFrameTimeStamp = DateTime.Now.Ticks;
				break;
			case UdpChannel.ReceiveState.Armed:
				UdpChannel.Active = UdpChannel.ReceiveState.Capture;
				this.timer.ElapsedMilliseconds();
				this.timer.Start();
				this.measureTime = DateTime.Now;
				UdpChannel.LastFrameTimeStamp = this.measureTime.Ticks;
				lock (UdpChannel.FrameBuffer)
				{
					this.StoreFrames(UdpChannel.FrameBuffer, this.bytesDataSize, UdpChannel.LastFrameTimeStamp, UdpChannel.LastFrameTimeStamp);
				}

				break;
			// A pending stop request is acknowledged and the worker ends.
			case UdpChannel.ReceiveState.ForceStop:
				UdpChannel.Active = UdpChannel.ReceiveState.Stop;
				return;
			case UdpChannel.ReceiveState.Capture:
				break;
			// Any other state ends the worker without reading.
			default:
				return;
		}

		// The mode decided above picks the packet decoder.
		switch (gcdMode)
		{
			case CompressionMode.Uncompressed:
				this.ProcessDataUntilSocketIsClosed(socketWork, endPoint, receiveBytes);
				break;

			case CompressionMode.Compression_1:
				this.CardinallyReadFromUdp(socketWork, endPoint, receiveBytes);
				break;

			default:
				throw new NotSupportedException();
		}
	}

	/// <summary>
	/// закадровое обновление таймера
	/// </summary>
	/// <param name="currentTimeStamp"></param>
	private void SimulateTextualReceipt(long currentTimeStamp)
	{
		// принудительное обновление
		if (currentTimeStamp > UdpChannel.LastFrameTimeStamp)
		{
			// Only a newer timestamp emits a frame; older or equal timestamps are ignored, so
			// frames from different workers cannot go back in time.
			UdpChannel.PreviousFrameTimeStamp = UdpChannel.LastFrameTimeStamp;
			UdpChannel.LastFrameTimeStamp = currentTimeStamp;
			// Several workers can call this at once; the lock serializes StoreFrames on the shared
			// buffer.
			lock (UdpChannel.FrameBuffer)
			{
				this.StoreFrames(
					UdpChannel.FrameBuffer,
					bytesDataSize,
					UdpChannel.PreviousFrameTimeStamp,
					UdpChannel.LastFrameTimeStamp);
			}
		}
	}

	/// <summary>
	/// Reads raw data packets until the shared state leaves Capture.
	/// </summary>
	private void ProcessDataUntilSocketIsClosed(UdpChannel socketWork, IPEndPoint endPoint, byte[] receiveBytes)
	{
		// Highest session number seen; older sessions are ignored.
		uint receivedPackageNum = 0;

		do
		{
			// Packets from any other address are skipped, but still end in a new receive.
			if (endPoint.Address.Equals(socketWork.ipEndPoint.Address))
			{
				// Packets shorter than a full payload are control messages.
				if (receiveBytes.Length < SdkConfig.Udp.PacketPayload)
				{
					switch (ModeStringCodec.ParseModeBytes(receiveBytes))
					{
						case ModeStringCodec.PacketType.DataReceivedStop:
							socketWork.lastResponseTime = socketWork.notificationTime = socketWork.lastSaveFrame = DateTime.Now;
							break;
						case ModeStringCodec.PacketType.FramesTransmission:
							socketWork.lastResponseTime = DateTime.Now;
							break;
						case ModeStringCodec.PacketType.ChangeMode:
						case ModeStringCodec.PacketType.ValidityCheck:
							socketWork.relax = true;
							break;
						// An overload report ends this worker at once and sets Failure for all of
						// them.
						case ModeStringCodec.PacketType.FailureDevice:
							UdpChannel.Active = UdpChannel.ReceiveState.Failure;
							this.OnError(new DeviceOverloadException());
							return;
						case ModeStringCodec.PacketType.Information:
							break;
						// An unknown control message throws on the pool thread.
						default:
							throw new NotSupportedException();
					}
				}
				else
				{
					try
					{
						// Larger packets are data; a malformed one raises
						// EldedexPacketReceivedException, which is logged below and skipped.
						var packet = new UdpPacket(receiveBytes);
						socketWork.lastSaveFrame = DateTime.Now;
						// данные плохого кадра
						if (packet.isAcknowledged)
						{
							// An acknowledged-flag packet marks the frame as bad and adds the
							// sender to BusyStatusMessage.
							UdpChannel.Active = UdpChannel.ReceiveState.IllegalPacket;
							UdpChannel.BusyStatusMessage = UdpChannel.BusyStatusMessage + endPoint.Address?.ToString() + ":";
							// This break leaves the receive loop, so the worker stops.
							break;
						}

						if (receivedPackageNum <= packet.sessionId)
						{
							// Example: slice size 256, offset 200, length 100 ends at 300 and is
							// rejected with a warning.
							if (IsWithinRegion((long)packet.sequenceNumber, (long)packet.payloadLength, socketWork.alwaySize, packet.payloadBytes.Length))
							{
								Array.Copy(packet.payloadBytes, 0, UdpChannel.FrameBuffer, socketWork.currentPosition + packet.sequenceNumber, (int)packet.payloadLength);
							}
							else
							{
								LogBridge.LogWarning($"IP: {endPoint.Address} Data: смещение {packet.sequenceNumber} и длина {packet.payloadLength} выходят за пределы блока контроллера");
							}

							// новый кадр - перекидываем в текущий буфер
							if (receivedPackageNum < packet.sessionId)
							{
								// Runs after this packet's bytes are copied, so the stored frame
								// already holds the first chunk of the new session.
								var frameNew = this.measureTime.AddMilliseconds(packet.deviceTimestamp);
								this.SimulateTextualReceipt(frameNew.Ticks);
							}

							receivedPackageNum = packet.sessionId;
						}
					}
					catch (EldedexPacketReceivedException ex)
					{
						LogBridge.LogWarning($"IP: {endPoint.Address} Data: {ex.Message} ");
					}
				}
			}

			// забираем следующую посылку из сокета
			try
			{
				// Timeout sets Failure, an interrupted receive sets ForceStop, and other socket
				// errors are rethrown.
				receiveBytes = socketWork.socket.Receive(ref endPoint);
			}
			catch (SocketException e)
			{
				switch (e.SocketErrorCode)
				{
					case SocketError.TimedOut:
						UdpChannel.Active = UdpChannel.ReceiveState.Failure;
						break;
					case SocketError.Interrupted:
						UdpChannel.Active = UdpChannel.ReceiveState.ForceStop;
						break;
					default:
						throw;
				}
			}
			catch (ObjectDisposedException)
			{
				UdpChannel.Active = UdpChannel.ReceiveState.Failure;
			}
		}
		while (UdpChannel.Active == UdpChannel.ReceiveState.Capture);
	}

	/// <summary>
	/// Decodes sparse packets into a private frame and copies it into the controller's slice only
	/// when a session arrives complete and valid.
	/// </summary>
	private void CardinallyReadFromUdp(UdpChannel socketWork, IPEndPoint endPoint, byte[] receiveBytes)
	{
		DateTime endPackageTime = DateTime.Now;
		uint receivedPackageNum = 0;
		var temporaryOutputFrame = new byte[socketWork.alwaySize];
		var generalAmountOfData = 0;
		bool workingNormalyUdp = true;
		// 0 for one byte per sensel, 1 for two, used to scale point indexes.
		byte shift = (byte)(this.GetSettings().BytesPerSensel - 1);

		do
		{
			if (endPoint.Address.Equals(socketWork.ipEndPoint.Address))
			{
				if (receiveBytes.Length < SdkConfig.Udp.PacketPayload)
				{
					switch (ModeStringCodec.ParseModeBytes(receiveBytes))
					{
						case ModeStringCodec.PacketType.DataReceivedStop:
							socketWork.lastResponseTime = socketWork.notificationTime = socketWork.lastSaveFrame = DateTime.Now;
							break;
						case ModeStringCodec.PacketType.FramesTransmission:
							socketWork.lastResponseTime = DateTime.Now;
							break;
						case ModeStringCodec.PacketType.ChangeMode:
						case ModeStringCodec.PacketType.ValidityCheck:
							socketWork.relax = true;
							break;
						case ModeStringCodec.PacketType.FailureDevice:
							UdpChannel.Active = UdpChannel.ReceiveState.Failure;
							this.OnError(new DeviceOverloadException());
							return;
						case ModeStringCodec.PacketType.Information:
							break;
						default:
							throw new NotSupportedException();
					}
				}
				else
				{
					try
					{
						// Each data packet updates the last-saved time, including packets that are
						// later skipped.
						var packet = new UdpPacket(receiveBytes);
						socketWork.lastSaveFrame = DateTime.Now;
						// данные плохого кадра
						if (packet.isAcknowledged)
						{
							UdpChannel.Active = UdpChannel.ReceiveState.IllegalPacket;
							UdpChannel.BusyStatusMessage = UdpChannel.BusyStatusMessage + endPoint.Address?.ToString() + ":";
							break;
						}

						if (packet.hasNoPayload)
						{
							// An empty packet clears the slice and emits at the device time, with
							// the shift measured from the previous packet's arrival.
							Array.Clear(UdpChannel.FrameBuffer, socketWork.currentPosition, socketWork.alwaySize);
							socketWork.skipFrame = true;
							var frameTime = this.measureTime.AddMilliseconds(packet.deviceTimestamp);
							// The shift is measured from the previous packet's arrival time.
							// For the first packet that time is the start of this method.
							UdpChannel.FrameShift = endPackageTime.Subtract(frameTime).Ticks;
							this.SimulateTextualReceipt(frameTime.Ticks);
							UdpChannel.FirstFrameEvaluated = true;
						}
						else
						{
							// пришёл новый кадр - сохраняем до полного обновления кадра
							if (receivedPackageNum < packet.sessionId)
							{
								// очищаем
								Array.Clear(temporaryOutputFrame, 0, temporaryOutputFrame.Length);
								// A new session restarts collection and frame timing.
								workingNormalyUdp = true;
								// записываем номер
								receivedPackageNum = packet.sessionId;
								// обнуляем количество записанных байт
								generalAmountOfData = 0;
								UdpChannel.FirstFrameEvaluated = false;
							}
						}

						// Packets from an older session add nothing.
						if (receivedPackageNum == packet.sessionId)
						{
							// Each entry is three bytes: a big-endian 16-bit point number and one
							// value byte.
							for (int i = 0; i < packet.payloadLength; i += 3)
							{
								// A truncated last entry marks the session invalid.
								if (i + 2 >= packet.payloadBytes.Length)
								{
									workingNormalyUdp = false;
									break;
								}

								// Example: width 16, bytes 0x01 0x23 give point 291, so x = 3 and
								// y = 18.
								var offsetX = ((packet.payloadBytes[i]) << 8) + packet.payloadBytes[i + 1];
								var x = offsetX % socketWork.pointSize.Width;
								var y = (offsetX - x) / socketWork.pointSize.Width;

								// выход за пределы - не совпадают габариты кадра для двумерного массива
								if (y >= socketWork.pointSize.Height)
								{
									// A row beyond the height means the frame sizes do not match;
									// the session is invalid.
									workingNormalyUdp = false;
									break;
								}

								// Addition binds tighter than shift: (y × width + x) << shift.
								// With two-byte sensels only the first byte of each sensel is
								// written.
								var pointIndex = y * socketWork.pointSize.Width + x << shift;
								if (pointIndex < 0 || pointIndex >= temporaryOutputFrame.Length)
								{
									workingNormalyUdp = false;
									break;
								}

								// двойное позиционирование в двумерном массиве и сохранение в нашем новом кадре
								temporaryOutputFrame[pointIndex] = packet.payloadBytes[i + 2];
							}

							// The session counts as complete when the summed payload lengths equal
							// the packet's total length.
							generalAmountOfData += (int)packet.payloadLength;

							if (workingNormalyUdp && generalAmountOfData == packet.totalLength)
							{
								// перемещаем кадр в наш кольцевой буфер
								Array.Copy(temporaryOutputFrame, 0, UdpChannel.FrameBuffer, socketWork.currentPosition, socketWork.alwaySize);
								// FrameShift is arrival time minus device time: 10:00:00.120
								// against 10:00:00.100 gives 200000 ticks.
								var frameNew = endPackageTime.Subtract(this.measureTime.AddMilliseconds(packet.deviceTimestamp));
								UdpChannel.FrameShift = frameNew.Ticks;
								var frameTime = this.measureTime.AddMilliseconds(packet.deviceTimestamp);
								this.SimulateTextualReceipt(frameTime.Ticks);
							}
						}
					}
					catch (EldedexPacketReceivedException ex)
					{
						LogBridge.LogWarning($"IP: {endPoint.Address} Data: {ex.Message} ");
					}
				}
			}

			// забираем следующую посылку из сокета
			try
			{
				receiveBytes = socketWork.socket.Receive(ref endPoint);
				// Arrival time of the next packet, used for the shift calculation.
				endPackageTime = DateTime.Now;
			}
			catch (SocketException e)
			{
				switch (e.SocketErrorCode)
				{
					case SocketError.TimedOut:
						UdpChannel.Active = UdpChannel.ReceiveState.Failure;
						break;
					case SocketError.Interrupted:
						UdpChannel.Active = UdpChannel.ReceiveState.ForceStop;
						break;
					default:
						throw;
				}
			}
			catch (ObjectDisposedException)
			{
				UdpChannel.Active = UdpChannel.ReceiveState.Failure;
			}
		}
		while (UdpChannel.Active == UdpChannel.ReceiveState.Capture);
	}

	/// <summary>
	/// True when offset and length are non-negative, the length fits in the packet's payload and
	/// offset plus length stays inside the region.
	/// </summary>
	private static bool IsWithinRegion(long offset, long length, long regionSize, int sourceLength)
	{
		return offset >= 0 && length >= 0 && length <= sourceLength && offset + length <= regionSize;
	}

	/// <summary>
	/// Parses addresses from the Port setting and makes one endpoint per address on the data port.
	/// </summary>
	private void ConnectIp()
	{
		List<IPAddress> adapterAddress = new ConnectionAddressParser().ParseIpAddresses(this.GetSettings().Port);
		List<IPEndPoint> endPoints = adapterAddress.Select(x => new IPEndPoint(x, ELDEDEX_DATA_PCB_CONNECT_PORT)).ToList();

		// Discovery order sets each controller's slice order in the shared buffer.
		this.ipControllers = NetworkDiscovery.DiscoverDevices(endPoints).ToArray();

		foreach (var ipController in this.ipControllers)
		{
			PerformInitialIpConfiguration(ipController);
		}

		// Settings are validated only after every controller passed its header checks.
		new SettingsValidator().ValidateSettings(this.ipControllers, this.GetSettings());
	}

	private void PerformInitialIpConfiguration(DeviceHeader controller)
	{
		// An invalid header asks the user to wait or reboot the device.
		DeviceHeader.CoreState responseHeader = controller.GetCore();
		if (!responseHeader.IsValid())
		{
			var description = UserMessage.RebootDevice(controller.Address);
			throw new DeviceErrorException(description, string.Format("Устройство по адресу {0} не ответило на запрос заголовка - подождите или перезагрузите устройство", controller.Address, responseHeader));
		}

		// A non-numeric value or one above 255 cannot be parsed and fails the connect.
		if (!byte.TryParse(controller.GetFirmware(), out byte wightedPointSize))
		{
			var userError = new UserMessage($"Устройство по адресу {controller.Address} при обработке заголовка не смогло состоставить правильный размер по X - строка: {controller.GetFirmware()}");
			throw new DeviceErrorException(userError);
		}

		if (wightedPointSize < 25) // 25 - миниальный размер, который позволит сформировать заголовок кадра
		{
			var userError = new UserMessage($"Устройство по адресу {controller.Address} занято другим пользователем");
			throw new DeviceErrorException(userError);
		}
	}

	private DeviceParameters GetCurrentMode()
	{
		// Runs inside ReadDeviceResponse's SynchronizeAction, so this nested exchange reuses the
		// port opened there.
		this.SendingMessageToControllers(StringPool.GetString(-854582166), 100);
		DeviceParameters answer = DeviceParameters.TryCreate(this.ReadAll());
		return answer;
	}

	private string ReadSerialNumber()
	{
		this.iOPort.Write(StringPool.GetString(-854582171));
		// The pause lets the reply arrive, since ReadAll does not wait.
		Thread.Sleep(100);
		var sn = this.ReadAll();
		return sn;
	}

	/// <summary>
	/// False means ReadCycle returned because the device left Started. True reports a recoverable
	/// failure that ReadLoop counts and retries.
	/// </summary>
	private bool SaveFrameIfNotTimeOut()
	{
		try
		{
			this.ReadCycle();
			return false;
		}
		catch (InvalidOperationException e)
		{
			// Errors while the port is closed are recoverable. Two known messages are not logged;
			// others are.
			if (!this.iOPort.IsOpen)
			{
				if (e.Message.Contains("Произошла ошибка ввода-вывода из-за чтения из системного незащищенного сегмента"))
				{
					return true;
				}

				if (e.Message.Contains(StringPool.GetString(-854583294)))
				{
					return true;
				}

				LogBridge.LogErrorException(e);
				return true;
			}

			// With the port still open, an InvalidOperationException propagates out of ReadLoop.
			throw;
		}
		catch (DeviceErrorException e)
		{
			// A partial-read error is logged and retried; other device errors propagate.
			if (e.ErrorCode == ErrorCode.E2002)
			{
				LogBridge.LogErrorException(e);
				return true;
			}
			throw;
		}
		catch (IOException e)
		{
			// Every IOException counts as recoverable; only this one message is not logged.
			if (e.Message.Contains("A device attached to the system is not functioning."))
			{
				return true;
			}
			LogBridge.LogErrorException(e);
			return true;
		}
	}
}
