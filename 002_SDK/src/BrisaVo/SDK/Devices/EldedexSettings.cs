using BrisaVo.SDK.Api;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO.Ports;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Devices
{
    /// <summary>
    /// Serial-port and stream settings of a device, added on top of the matrix settings.
    /// </summary>
    [SerializationVersion(1)]
    [SerializationGuid("C0FB79D8-3AB0-40ff-8749-97AC05BEA3A3")]
    public class EldedexSettings : DeviceSettings, IEldedexDeviceSettings, IDeviceSettings
    {
        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _bytesPerSensel = 2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _port;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _baudRate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Parity _parity;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _dataBits;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private StopBits _stopBits;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _readBufferSize;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _writeBufferSize;

        private int _framesPerRequest;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _delay;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _gain;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _latency;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UdpStreamingMode _udpMode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Mmode _commandCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isFrameBeginningMarked;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Creates device setting object with serial <see cref="Port"/> and <see cref="BaudRate"/>
        /// configuration which are required to initialize a new contact with MX device.
        /// Construct new certain device vector/matrix <see cref="IMeasureDevice"/> instance
        /// with these settings.
        /// </summary>
        public EldedexSettings()
        {
            // The frame location is set before DeviceSize, so the 32x32 resize sees a frame at the
            // origin and grows the frame with it.
            FrameLocation = new Point(0, 0);
            Delay = 1;
            IsFrameBeginningMarked = false;
            WriteBufferSize = 1024;
            BaudRate = 4096000;
            Gain = 1;
            UdpMode = UdpStreamingMode.Unprocessed;
            ParityType = Parity.None;
            DataBits = 8;
            StopBitsType = StopBits.One;
            Latency = 1;
            DeviceSize = new Size(32, 32);
            FrameSize = new Size(32, 32);
            // FramesPerRequest also computes ReadBufferSize from the current matrix size, so it is
            // set after the matrix is set to 32x32.
            FramesPerRequest = 4;
            Mmode = Mmode.Undefined;
            Port = null;
        }

        protected EldedexSettings(MxSerializationInfo info) : base(info)
        {
            // Older records store the value under "BytesPerSensel", and newer ones under
            // "BytesPerPixel", which is also the key written on save.
            BytesPerSensel = info.ContainsName("BytesPerPixel") ?
                             info.GetInt32("BytesPerPixel") :
                             info.GetInt32("BytesPerSensel");

            Port = info.GetString("PortName");
            BaudRate = info.GetInt32("BaudRate");
            ParityType = (Parity) info.GetInt32("Parity");
            DataBits = info.GetInt32("DataBits");
            StopBitsType = (StopBits) info.GetInt32("StopBits");
            ReadBufferSize = info.GetInt32("ReadBufferSize");
            WriteBufferSize = info.GetInt32("WriteBufferSize");
            // The stored value is written straight to the field, so the stored ReadBufferSize is
            // kept and not recomputed. The key is named "BytesPerDataRequest" but holds the frames
            // per request.
            _framesPerRequest = info.GetInt32("BytesPerDataRequest");
            Delay = info.Get("Delay", 1);
            Gain = info.Get("Gain", 1);
            IsFrameBeginningMarked = info.Get("IsFrameBeginningMarked", false);
            UdpMode = info.Get("UdpMode", UdpStreamingMode.Unprocessed);
            // This runs after the base constructor, so the mode can be resolved against the
            // restored DeviceSize.
            Mmode = GetMmode(info);
            Latency = info.Get("Latency", 1);
        }

        protected EldedexSettings(EldedexSettings mxs) : base(mxs)
        {
            BytesPerSensel = mxs.BytesPerSensel;
            Port = mxs.Port;
            BaudRate = mxs.BaudRate;
            ParityType = mxs.ParityType;
            DataBits = mxs.DataBits;
            StopBitsType = mxs.StopBitsType;
            ReadBufferSize = mxs.ReadBufferSize;
            WriteBufferSize = mxs.WriteBufferSize;
            // Written to the field directly so the ReadBufferSize copied just before is not
            // overwritten.
            _framesPerRequest = mxs.FramesPerRequest;
            Delay = mxs.Delay;
            IsFrameBeginningMarked = mxs.IsFrameBeginningMarked;
            Gain = mxs.Gain;
            UdpMode = mxs.UdpMode;
            Mmode = mxs.Mmode;
            Latency = mxs.Latency;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the number of bytes used for the value
        /// of a single sensel received from the measurement matrix
        /// <see cref="IMeasureDevice"/>.
        /// </summary>
        public int BytesPerSensel
        {
            get { return _bytesPerSensel; }
            set { _bytesPerSensel = value; }
        }

        /// <summary>
        /// Gets or sets a name of the serial port.
        /// </summary>
        public String Port
        {
            get { return _port; }
            set { _port = value; }
        }

        /// <summary>
        /// Gets or sets a serial port baud rate.
        /// </summary>
        public int BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; }
        }

        /// <summary>
        /// Gets or sets type of parity used with serial port.
        /// </summary>
        public Parity ParityType
        {
            get { return _parity; }
            set { _parity = value; }
        }

        /// <summary>
        /// Gets or sets the number of data bits
        /// used with serial port.
        /// </summary>
        public int DataBits
        {
            get { return _dataBits; }
            set { _dataBits = value; }
        }

        /// <summary>
        /// Gets or sets the number of stop bits
        /// used with serial port.
        /// </summary>
        public StopBits StopBitsType
        {
            get { return _stopBits; }
            set { _stopBits = value; }
        }

        /// <summary>
        /// Gets or sets the size of the read buffer.
        /// </summary>
        public int ReadBufferSize
        {
            get { return _readBufferSize; }
            set { _readBufferSize = value; }
        }

        /// <summary>
        /// Gets or sets the size of the write buffer.
        /// </summary>
        public int WriteBufferSize
        {
            get { return _writeBufferSize; }
            set { _writeBufferSize = value; }
        }

        public UdpStreamingMode UdpMode
        {
            get { return _udpMode; }
            set { _udpMode = value; }
        }

        /// <summary>
        /// Gets or sets the number of frames received in a contiguous data bundle,
        /// in turn related to the requested number of frames.
        /// </summary>
        public int FramesPerRequest
        {
            get
            {
                var fr = _framesPerRequest;
                return fr;
            }
            set
            {
                _framesPerRequest = value;
                // The read buffer holds whole frames. For example, 4 frames × 2 bytes × 32 × 32
                // gives 8192 bytes. Changing DeviceSize or BytesPerSensel later does not update
                // this value.
                ReadBufferSize = _framesPerRequest * BytesPerSensel * DeviceSize.Height * DeviceSize.Width;
            }
        }

        /// <summary>
        /// Device's waiting time in order to response on a data query request
        /// </summary>
        public int Delay
        {
            get { return _delay; }
            set { _delay = value; }
        }

        /// <summary>
        /// Device's raw data amplifier gain value.
        /// </summary>
        public int Gain
        {
            get { return _gain; }
            set { _gain = value; }
        }

        public int Latency
        {
            get { return _latency; }
            set { _latency = value; }
        }

        public Mmode Mmode
        {
            get { return _commandCode; }
            set { _commandCode = value; }
        }

        public bool IsFrameBeginningMarked
        {
            get { return _isFrameBeginningMarked; }
            set { _isFrameBeginningMarked = value; }
        }

        #endregion Properties

        /// <summary>
        /// Gets the measurement mode from <paramref name="info"/>
        /// </summary>
        /// <param name="info">Serialization info instance</param>
        /// <returns>Measurement mode</returns>
        private Mmode GetMmode(MxSerializationInfo info)
        {
            // A record without a command code passes null, and the mode is then worked out from
            // the matrix size.
            int? value = info.GetNullableInt32("CommandCode");
            var mode = new MmodeRule().ParseMmode(value, DeviceSize);
            return mode;
        }

        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);
            // Saved under "BytesPerPixel", which the loader checks before the older key.
            info.AddValue("BytesPerPixel", BytesPerSensel);
            info.AddValue("PortName", Port);
            info.AddValue("BaudRate", BaudRate);
            info.AddValue("Parity", (int) ParityType);
            info.AddValue("DataBits", DataBits);
            info.AddValue("StopBits", (int) StopBitsType);
            info.AddValue("ReadBufferSize", ReadBufferSize);
            info.AddValue("WriteBufferSize", WriteBufferSize);
            info.AddValue("BytesPerDataRequest", _framesPerRequest);
            info.AddValue("Delay", Delay);
            info.AddValue("IsFrameBeginningMarked", IsFrameBeginningMarked);
            info.AddValue("Gain", Gain);
            info.AddValue("UdpMode", (int) UdpMode);
            info.AddValue("CommandCode", (int) Mmode);
            info.AddValue("Latency", Latency);
        }

        /// <summary>
        /// Clones settings on the heap
        /// </summary>
        public override AbstractSettings CloneSettings()
        {
            AbstractSettings copy = new EldedexSettings(this);
            return copy;
        }

        public bool IsNetworkDevice()
        {
            bool ret = DevicePort.IsNetwork(Port);
            return ret;
        }
    }
}
