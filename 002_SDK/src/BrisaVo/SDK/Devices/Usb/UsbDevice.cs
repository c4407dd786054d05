/*
 * Talks to a measuring device over a serial port. InitPort builds the port from the settings and
 * sizes the frame and request buffers; after that, commands are written as text and replies are
 * read back after a fixed pause. Most queries go through WithConnection, which opens the port only
 * if it is closed, runs the action, closes what it opened and turns any failure into a default
 * result. Device info and memory values from UpdateDataPcbInfo and CheckCompatibility are kept in
 * fields and filled lazily through SafeCheckDataPcbInfo. ReadData reads frame data in whole
 * requests and reports transfers that end short or leave bytes waiting.
 */
using System;
using System.IO.Ports;
using System.Threading;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices.DataPcb;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Properties;

namespace BrisaVo.SDK.Devices.Usb
{
    public partial class UsbDevice
    {
        private readonly DeviceInfoFactory deviceInfoFactory = new DeviceInfoFactory();
        private readonly EldedexSettings settings;
        /// <summary>
        /// Milliseconds. Used as the write timeout, as the pause before reading a reply, and as the
        /// read timeout of ports created by WithConnection.
        /// </summary>
        private readonly int defaultTimeout = 100;
        /// <summary>
        /// Milliseconds added to the read timeout computed in InitPort.
        /// </summary>
        private readonly int readTimeoutMargin = 50;
        /// <summary>
        /// Milliseconds that ReadData waits after an empty read before checking whether more bytes
        /// are pending.
        /// </summary>
        private readonly int readRetryDelay = 10;
        /// <summary>
        /// Null until InitPort, so IsOpen, PortName, BytesToRead and the direct reads and writes
        /// need InitPort first; only WithConnection copes with a null port.
        /// </summary>
        private SerialPort port;
        
        private BrisaVo.SDK.Devices.DataPcb.Memory memory;
        private string comPortName;

        /// <summary>
        /// Filled by UpdateDataPcbInfo and read lazily through SafeCheckDataPcbInfo; it stays null
        /// until UpdateDataPcbInfo succeeds.
        /// </summary>
        public IDeviceInfo deviceInfo;

        /// <summary>
        /// Both sizes are in bytes and are zero until InitPort computes them.
        /// </summary>
        public int bytesPerFrame;
        public int bytesPerRequest;

        public UsbDevice(EldedexSettings settings, string name)
        {
            this.settings = settings;
            comPortName = name;
        }

        public bool IsOpen => port.IsOpen;
        public string PortName => port.PortName;
        public int BytesToRead => port.BytesToRead;

        /// <summary>
        /// count splits the frame, so bytesPerFrame is the capacity times BytesPerSensel divided by
        /// count, using integer division.
        /// </summary>
        public void InitPort(int count = 1)
        {
            port = new SerialPort(comPortName, settings.BaudRate, settings.ParityType, settings.DataBits, settings.StopBitsType)
            {
                WriteBufferSize = settings.WriteBufferSize
            };

            if (settings.ReadBufferSize > 0)
            {
                port.ReadBufferSize = settings.ReadBufferSize;
            }

            // Example: capacity 1024, 2 bytes per sensel and count 1 give 2048 bytes per frame; 4
            // frames per request then give 8192 bytes per request.
            bytesPerFrame = settings.DeviceSize.Capacity() * settings.BytesPerSensel / count;
            bytesPerRequest = bytesPerFrame * settings.FramesPerRequest;
            // Integer division: 4 frames, capacity 1024 and Delay 100 give 409600 / 18000 = 22,
            // plus the 50 ms margin, so 72 ms.
            port.ReadTimeout = (settings.FramesPerRequest * settings.DeviceSize.Capacity() * settings.Delay) / 18000 + readTimeoutMargin;
        }

        /// <summary>
        /// Errors while closing are logged rather than thrown, so this can run on cleanup paths; a
        /// null port is left alone.
        /// </summary>
        public void TryClose()
        {
            try
            {
                if (port == null)
                {
                    return;
                }

                if (port.IsOpen)
                {
                    port.Close();
                }
            }
            catch (Exception e)
            {
                LogBridge.LogErrorWithException(e, "TryClose");
            }
        }

        /// <summary>
        /// Sends X twice, then drops anything still buffered in both directions so that later
        /// replies start from an empty buffer; any failure is swallowed by WithConnection.
        /// </summary>
        public void InterruptStreaming()
        {
            int timeout = defaultTimeout;
            WithConnection(() =>
            {
                port.WriteTimeout = timeout;
                TrySend("X");
                TrySend("X");

                port.DiscardInBuffer();
                port.DiscardOutBuffer();
            });
        }

        /// <summary>
        /// Returns null when the device info cannot be obtained.
        /// </summary>
        public string GetSerialNumber()
        {
            string serialNumber = SafeCheckDataPcbInfo(deviceInfo)?.SerialNumber;

            return serialNumber;
        }

        public string GetFirmwareVersion()
        {
            string firmwareVersion = SafeCheckDataPcbInfo(deviceInfo)?.FirmwareVersion;

            return firmwareVersion;
        }

        /// <summary>
        /// Never returns null, because it falls back to an empty device info.
        /// </summary>
        public IDeviceInfo GetDeviceInfo()
        {
            IDeviceInfo res = SafeCheckDataPcbInfo(deviceInfo) ?? DataPcb.DeviceInfo.Empty();

            return res;
        }

        /// <summary>
        /// An open port counts as success without reopening. With skipErrors, any failure gives
        /// false. Otherwise, serial-port errors (as IsComPort judges them) become E2003 carrying
        /// the original message for the user, and other errors are rethrown unchanged.
        /// </summary>
        public bool OpenWithTimeout(bool skipErrors = false)
        {
            try
            {
                if (port.IsOpen)
                {
                    return true;
                }

                port.WriteTimeout = defaultTimeout;
                port.Open();

                return port.IsOpen;
            }
            catch (Exception e)
            {
                if (skipErrors)
                {
                    return false;
                }

                if (e.IsComPort())
                {
                    throw new DeviceErrorException(ErrorCode.E2003_CONNECT_TO_COM_PORT, new UserMessage(e.Message));
                }

                throw;
            }
        }

        /// <summary>
        /// -1 means the 100 ms default write timeout. The port is opened for the write and closed
        /// again only if it was closed beforehand.
        /// </summary>
        public void SendCommand(string command, int waitTime = -1)
        {
            if (waitTime == -1)
            {
                waitTime = defaultTimeout;
            }

            WithConnection(() =>
            {
                port.WriteTimeout = waitTime;
                TrySend(command);
            });
        }

        private void WithConnection(Action action)
        {
            WithConnection(() =>
            {
                action();
                return true;
            });
        }

        /// <summary>
        /// startConnection and needNewPort record what this call created, so it undoes exactly
        /// that: a port it opened is closed and a port it created is set back to null, while an
        /// already open port stays open. Nested calls therefore share the outer connection.
        /// </summary>
        private T WithConnection<T>(Func<T> action)
        {
            bool startConnection = port == null || !port.IsOpen;

            bool needNewPort = port == null;
            if (needNewPort)
            {
                string portName = comPortName;
                if (portName == null)
                {
                    throw EldedexException.User("Производится попытка работы с устройством без указания порта.");
                }

                // A port made here gets only a name, so it uses SerialPort's default line settings
                // rather than the ones InitPort applies.
                port = new SerialPort(portName) {ReadTimeout = defaultTimeout, WriteTimeout = defaultTimeout};
            }

            T res;
            try
            {
                if (startConnection)
                {
                    port.Open();
                }

                res = action();

                if (startConnection)
                {
                    TryClose();
                }

                if (needNewPort)
                {
                    port = null;
                }
            }
            catch (Exception)
            {
                // Any failure, including one thrown by the action, is swallowed after the same
                // cleanup. Callers get default(T), which is false for bool results and null for
                // strings and objects.
                if (startConnection)
                {
                    TryClose();
                }

                if (needNewPort)
                {
                    port = null;
                }

                return default(T);
            }

            return res;
        }

        /// <summary>
        /// Waits 100 ms and throws if the device sent anything in that time; needs an initialized
        /// port.
        /// </summary>
        public void EnsureBufferEmpty()
        {
            Thread.Sleep(defaultTimeout);

            if (port.BytesToRead > 0)
            {
                throw new UnexpectedDeviceResponseException("Получен неожиданный ответ по запрошенной команде");
            }
        }

        /// <summary>
        /// Sends setting command 'n' for one frame, waits 100 ms and parses the reply. The reply
        /// passes only if it parsed and its GetGain, GetHeight and GetWidth values equal
        /// settings.Delay, settings.Gain and 1.
        /// </summary>
        public void ApplySettingsAndCheck()
        {
            const int frames = 1;

			const char command = 'n';
			const int waitTime = -1;

            var request = new SettingsCommandBuilder(settings);
            request.ApplySettingChar(command, frames);
            string s = request.BuildCommandString();

            SendCommand(s, waitTime);
            Thread.Sleep(defaultTimeout);

            // TryReceive returns null when no reply has arrived yet. A null result fails the
            // check below.
            var ds = DeviceParameters.TryCreate(TryReceive());

            string hint = $@"Delay={settings.Delay}, Gain={settings.Gain}, Mmode={settings.Mmode}, Frames={frames}";

            bool isCorrectRequest = ds != null && !(ds.GetGain() != settings.Delay || ds.GetHeight() != settings.Gain || !(ds.GetWidth() == frames));

            if (!isCorrectRequest)
            {
                throw new UnexpectedDeviceResponseException(hint);
            }

            // The mode is checked only when settings.Mmode is set; Undefined accepts any mode in
            // the reply.
            bool isCorrectMmode = !(settings.Mmode != Mmode.Undefined && !(ds.GetMode() == settings.Mmode));

            if (!isCorrectMmode)
            {
                throw new UnexpectedDeviceResponseException(hint);
            }
        }

        /// <summary>
        /// Reads chunks while bytes are pending and returns the first chunk that is not blank,
        /// after discarding whatever remains in both buffers. Whitespace-only chunks are dropped,
        /// and null means no non-blank data was pending.
        /// </summary>
        private string TryReceive()
        {
            while (port.BytesToRead > 0)
            {
                string res = port.ReadExisting();
                if (!string.IsNullOrWhiteSpace(res))
                {
                    DiscardBuffers();

                    return res;
                }
            }

            return null;
        }

        /// <summary>
        /// If discarding fails the port is closed, so the next WithConnection call reopens it.
        /// </summary>
        private void DiscardBuffers()
        {
            if (port == null)
            {
                return;
            }

            try
            {
                port.DiscardInBuffer();
                port.DiscardOutBuffer();
            }
            catch (Exception)
            {
                TryClose();
            }
        }

        /// <summary>
        /// Повторяет основные важные действия по чтению/записи в метода ReadData для определения того что
        /// прибор не отвечает в случае запуска авторизации уже после запуска измерения и его не выполняет.
        /// Вызов будет долгим если порт занят или датчик находится в состоянии попытки повторного соединения.
        /// </summary>
        public void TestReadOneFrame()
        {
            // Sends the data request and reads until a full frame's worth of bytes has arrived.
            // The 500 ms read timeout stays set on the port afterwards, and a timeout becomes
            // E2004 naming the port.
            var frameBuffer = new byte[bytesPerFrame];

            int alreadyRead = 0;
            try
            {
                RequestData();
                port.ReadTimeout = 500;

                do
                {
                    int read = port.Read(frameBuffer, 0, bytesPerFrame - alreadyRead);
                    alreadyRead += read;
                } while (alreadyRead < bytesPerFrame);
            }
            catch (TimeoutException)
            {
                throw new EldedexException(ErrorCode.E2004, Resources.ErrorOpenCom1 + port.PortName + Resources.ErrorOpenCom2);
            }
        }

        public void UpdateDataPcbInfo()
        {
            // Network devices are skipped, which leaves deviceInfo as it was.
            bool needToSkip = settings.IsNetworkDevice();
            if (needToSkip) return;

            // A failed connection or a missing reply gives null here, and that value goes to the
            // factory as is; any factory failure is rethrown with a user message.
            string versionInfo = WithConnection(() => TryReceiveBtVersionInfo());

            try
            {
                deviceInfo = deviceInfoFactory.CreateDeviceInfo(versionInfo);
            }
            catch (Exception e)
            {
                var um = new UserMessage("Не найдено параметра ParameterSettings в ответе от платы");
                throw new EldedexException(um, e);
            }
        }

        /// <summary>
        /// Writes straight to the port without WithConnection, so the port must already be open.
        /// </summary>
        public void RequestData()
        {
            const string requestData = "Y\r\n";

            port.Write(requestData);
        }

        /// <summary>
        /// Reads device memory and may replace its parameters with cached ones keyed by serial
        /// number. It then rejects incompatible devices and, if asked, writes back an incremented
        /// counter.
        /// </summary>
        public void CheckCompatibility(bool increaseCounter = true)
        {
            string serial = deviceInfo?.SerialNumber ?? string.Empty;

            string memoryCommand = MemoryCommands.GetMemoryCommand();
            string method = WithConnection(() => TryReceiveMemory(memoryCommand));

            var sb = new MemoryParseContext();
            memory = DataPcb.MemoryParser.Parse(method, sb);

            // ProductId below ends up as the ParameterA parsed from the device, taken before any
            // cached values replace memory: 7 becomes 27 here and 7 again at the end.
            int parameterA = memory.ParameterA + 20;

            bool jo = MemoryCache.GetEntries().ContainsKey(serial);
            if (jo)
            {
                // Cached entries supply every parameter except Counter, which keeps the value just
                // read from the device.
                var cached = MemoryCache.GetEntries()[serial];
                memory = new Memory(cached.ParameterA, cached.ParameterC, memory.Counter, cached.Reserve, cached.ParameterB);
            }

            // The device is rejected only when ParameterC is nonzero and none of the three
            // build-flag checks (on ParameterC, the serial and the firmware version) matches; a
            // ParameterC of 0 always passes.
            bool isWrongCounter = memory.ParameterC != 0 && !AssemblyAttributes.MatchesBuildFlag(memory.ParameterC) &&
                                 !AssemblyAttributes.MatchesBuildFlag(serial) && !AssemblyAttributes.HasSecondaryAttributeValue(deviceInfo?.FirmwareVersion);

            if (isWrongCounter)
            {
                throw new SdkIncompatibilityException(Resources.MessageDifferentSoftVersion)
                {
                    UserMessage = new UserMessage(Resources.MessageDifferentSoftVersion)
                };
            }

            if (increaseCounter)
            {
                // Writes Counter + 1 (for example, 5 becomes 6) using the parse context that was
                // filled while reading memory.
                string command = MemoryCommands.SetCounterCommand(memory.Counter + 1, sb);
                SendCommand(command);
            }

            // Without device info, the memory values are kept only in the memory field.
            if (deviceInfo == null) return;
            deviceInfo.ProductId = parameterA - 20;
            deviceInfo.ParameterB = memory.ParameterB;
        }

        /// <summary>
        /// A reply that does not parse leaves ds null, so the comparison fails and the method
        /// throws; the message shows settings.FramesPerRequest, not the argument.
        /// </summary>
        public void SetFramesPerRequest(int framesPerRequest)
        {
            SendCommand(SettingsCommandBuilder.FormatIntCommand(framesPerRequest));
            Thread.Sleep(defaultTimeout);

            var ds = DeviceParameters.TryCreate(TryReceive());
            if (ds?.GetWidth() != framesPerRequest)
            {
                throw new UnexpectedDeviceResponseException(Resources.ErrorPacketResponse
                    + settings.FramesPerRequest);
            }
        }

        public void DebugBluetooth()
        {
        }

        /// <summary>
        /// Reads until bytesPerRequest bytes arrive or the stream stalls. A timeout counts as zero
        /// bytes, and after an empty read it waits 10 ms and stops if nothing is pending. Example:
        /// with 8192 expected, reading 6000 and then silence gives (6000, true, buffer).
        /// </summary>
        public (int received, bool isMore, byte[] buffer) ReadData()
        {
            var buffer = new byte[bytesPerRequest];
            var totalBytes = 0;
            do
            {
                var bytesRead = 0;
                try
                {
                    bytesRead = port.BaseStream.Read(buffer, totalBytes, bytesPerRequest - totalBytes);
                }
                catch (TimeoutException) { }

                totalBytes += bytesRead;
                if (bytesRead <= 0 && totalBytes < bytesPerRequest)
                {
                    Thread.Sleep(readRetryDelay);
                    if (port.BytesToRead <= 0)
                    {
                        break;
                    }
                }
            } while (totalBytes < bytesPerRequest);

            var isMore = SmthBadHappened(buffer, totalBytes);
            return (totalBytes, isMore, buffer);
        }

        /// <summary>
        /// Returns true and logs an E2002 error when the request came up short or bytes are still
        /// waiting beyond it.
        /// </summary>
        private bool SmthBadHappened(byte[] buffer, int totalBytes)
        {
            bool smthBadHappened = totalBytes < bytesPerRequest || port.BytesToRead > 0;

            if (smthBadHappened)
            {
                var wrong = new DeviceErrorException(ErrorCode.E2002, $"Сбой передачи. Прочитан малый объем данных ({totalBytes})" + $"ожидалось {bytesPerRequest} байт. Остаток данных в интерфейсе={port.BytesToRead}");
                LogBridge.LogErrorException(wrong);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the given info when it is present. Otherwise it loads the info and checks
        /// compatibility without touching the counter. An incompatible device yields a new info
        /// whose text fields carry the error message, and this info is not stored. Other failures
        /// are logged (serial-port ones silently) before the field is returned, and the field may
        /// still be null.
        /// </summary>
        public IDeviceInfo SafeCheckDataPcbInfo(IDeviceInfo device)
        {
            if (device != null) return device;

            try
            {
                UpdateDataPcbInfo();
                CheckCompatibility(false);
            }
            catch (UnauthorizedAccessException exception)
            {
                LogBridge.LogErrorMessage(exception.Message);
            }
            catch (SdkIncompatibilityException e)
            {
                LogBridge.LogErrorMessage(e.Message);

                return new DataPcb.DeviceInfo(e.Message, e.Message, 0, 0);
            }
            catch (Exception e)
            {
                if (!e.IsComPort())
                {
                    LogBridge.LogWarningWithException(e, "Проблема с установкой в SafeCheckDataPcbInfo");
                }
            }

            return deviceInfo;
        }

        /// <summary>
        /// Returns false for null parameters or when sending fails, and otherwise the result of
        /// TrySend; streaming is interrupted first.
        /// </summary>
        internal bool SendAndVerify(DeviceParameters parameters)
        {
            if (parameters == null)
            {
                return false;
            }

            InterruptStreaming();

            var request = new SettingsCommandBuilder(parameters);
            var cmd = request.BuildCommandString();

            return WithConnection(() => TrySend(cmd));
        }

        /// <summary>
        /// Also returns false when the connection cannot be made.
        /// </summary>
        public bool WriteSerialNumberToPcb(string serialNumber)
        {
            return WithConnection(() => TrySend(SettingsCommandBuilder.FormatAddressCommand(serialNumber)));
        }

        /// <summary>
        /// The outer WithConnection opens the port, so the inner SendCommand finds it open and does
        /// not close it before the reply is read. The result is null when nothing parsable arrives
        /// or anything fails.
        /// </summary>
        internal DeviceParameters QueryDeviceStatus()
        {
            DeviceParameters res = WithConnection(() =>
            {
                SendCommand("0X0A'3'", -1);
                Thread.Sleep(defaultTimeout);
                DeviceParameters parameters = DeviceParameters.TryCreate(TryReceive());

                return parameters;
            });

            return res;
        }

        /// <summary>
        /// Needs an open port; UpdateDataPcbInfo calls it inside WithConnection.
        /// </summary>
        private string TryReceiveBtVersionInfo()
        {
            const string request = "VBTG\r\n";
            port.Write(request);

            Thread.Sleep(defaultTimeout);

            string response = TryReceive();

            return response;
        }
    }
}
