/*
 * Lets a property grid edit an EldedexSettings device model and copies the result back. The
 * constructor fills the properties through their setters, and two setters have side effects.
 * Setting Port switches which port-related properties the grid shows, depending on whether the
 * name is a network port or a COM port. Setting FramesPerRequest recomputes ReadBufferSize from
 * BytesPerSensel and the device dimensions. Because of these side effects, the order of
 * assignments in the constructor decides which values survive. FillDeviceModel writes the base
 * device fields first and then every Eldedex field.
 */
namespace BrisaVo.Core.Forms.SessionPropertyGrid
{
    using System;
    using SDK.Extensions;
    using System.ComponentModel;
    using System.IO.Ports;

    using BrisaVo.SDK;
    using BrisaVo.SDK.Devices;

    internal class EldedexSettingsVm : DeviceSettingsVm
    {
        /// <summary>
        /// FramesPerRequest is assigned while BytesPerSensel is still 0, so the buffer size it
        /// computes is 0. The model's ReadBufferSize, assigned three lines later, replaces it. Port
        /// comes last; if the model's port is null, the backing field is unchanged, so browsability
        /// is left as declared.
        /// </summary>
        public EldedexSettingsVm(EldedexSettings model)
            : base(model)
        {
            this.IsFrameBeginningMarked = model.IsFrameBeginningMarked;
            this.Mmode = model.Mmode;
            this.Latency = model.Latency;
            this.Gain = model.Gain;
            this.Delay = model.Delay;
            this.FramesPerRequest = model.FramesPerRequest;
            this.UdpMode = model.UdpMode;
            this.WriteBufferSize = model.WriteBufferSize;
            this.ReadBufferSize = model.ReadBufferSize;
            this.StopBitsType = model.StopBitsType;
            this.DataBits = model.DataBits;
            this.ParityType = model.ParityType;
            this.BaudRate = model.BaudRate;
            this.BytesPerSensel = model.BytesPerSensel;
            this.Port = model.Port;
        }

        [Category("EldeDex Settings")]
        [Description("Number of bytes per one cell.")]
        [DisplayName("Bytes Per Sensor")]
        [Browsable(true)]
        public int BytesPerSensel { get; set; }

        [Description("Name of the BrisaVo port.")]
        [DisplayName("Port")]
        [Category("Port Settings")]
        [Browsable(true)]
        public string Port
        {
            get { return this.port; }
            set
            {
                // The change test runs before assignment, so browsability is only switched when
                // the name actually differs. Assigning the same port again does nothing beyond
                // storing it.
                bool isChanged = this.port != value;
                this.port = value;
                bool isUdp, isCom;
                // A null or empty name hides both the COM-only and the UDP-only properties.
                if (string.IsNullOrEmpty(this.port))
                {
                    isUdp = isCom = false;
                }
                else
                {
                    // Any non-empty name that is not a network port is treated as a COM port.
                    isUdp = this.IsUdpPort();
                    isCom = !isUdp;
                }
                if (isChanged)
                {
                    this.ChangeBrowsability(nameof(EldedexSettingsVm.BaudRate), isCom);
                    this.ChangeBrowsability(nameof(EldedexSettingsVm.ParityType), isCom);
                    this.ChangeBrowsability(nameof(EldedexSettingsVm.ReadBufferSize), isCom);
                    this.ChangeBrowsability(nameof(EldedexSettingsVm.WriteBufferSize), isCom);
                    this.ChangeBrowsability(nameof(EldedexSettingsVm.FramesPerRequest), isCom);
                    this.ChangeBrowsability(nameof(EldedexSettingsVm.UdpMode), isUdp);
                    // BaudRate is switched a second time. This later call decides its final
                    // visibility, so it ends up shown for COM ports.
                    this.ChangeBrowsability(nameof(EldedexSettingsVm.BaudRate), isCom);
                }
            }
        }

        /// <summary>
        /// Network detection is delegated to DevicePort.IsNetwork on the current name.
        /// </summary>
        private bool IsUdpPort()
            => DevicePort.IsNetwork(this.Port);

        [Category("Port Settings")]
        [Description("Baud rate")]
        [Browsable(true)]
        [DisplayName("Baud Rate")]
        public int BaudRate { get; set; }

        [Category("Port Settings")]
        [Browsable(true)]
        [Description("Parity type")]
        [DisplayName("Parity Type")]
        public Parity ParityType { get; set; }

        [DisplayName("Data Bits")]
        [Browsable(true)]
        [Category("Port Settings")]
        [Description("Number of data bits")]
        public int DataBits { get; set; }

        [Browsable(true)]
        [Description("Number of stop bits")]
        [DisplayName("Stop Bits")]
        [Category("Port Settings")]
        public StopBits StopBitsType { get; set; }

        [Description("Size of COM port read buffer")]
        [DisplayName("Read Buffer Size")]
        [Browsable(true)]
        [Category("Port Settings")]
        public int ReadBufferSize { get; set; }

        [Description("Size of COM port write buffer")]
        [Browsable(true)]
        [Category("Port Settings")]
        [DisplayName("Write Buffer Size")]
        public int WriteBufferSize { get; set; }

        [DisplayName("UDP streaming mode")]
        [Browsable(true)]
        [Category("Port Settings")]
        [DefaultValue(UdpStreamingMode.Realtime)]
        [Description("Mode of network streaming")]
        public UdpStreamingMode UdpMode { get; set; }

        [Description("Number of frames returned on one request. Makes sense for batch reading only.")]
        [DisplayName("Frames per Request")]
        [Browsable(true)]
        [DefaultValue(4)]
        [Category("Batch Mode")]
        public int FramesPerRequest
        {
            get { return this.framesPerRequest; }
            set
            {
                this.framesPerRequest = value;
                // The buffer is sized to hold one request's frames: frames × bytes per sensel ×
                // height × width. For example, 4 frames, 2 bytes and a 16×16 device give 2048.
                // This overwrites whatever ReadBufferSize held before.
                this.ReadBufferSize = this.framesPerRequest*this.BytesPerSensel*this.DeviceSize.Height*this.DeviceSize.Width;
            }
        }

        /// <summary>
        /// The DefaultValue attribute only tells the grid what counts as the default; the setter
        /// does no range check, and the value reaches the model unchanged.
        /// </summary>
        [Browsable(true)]
        [Description("Delay (in 1/10 ths of micro seconds) between readings of two consecutive cells. Accepted values are 1-250."
            )]
        [Category("Device Settings")]
        [DisplayName("Delay")]
        [DefaultValue(20)]
        public int Delay { get; set; }

        [Category("Device Settings")]
        [Description("Internal gain of the device. Accepts values 1 to 255.")]
        [Browsable(true)]
        [DefaultValue(1)]
        [DisplayName("Gain")]
        public int Gain { get; set; }

        [DisplayName("Latency")]
        [DefaultValue(1)]
        [Browsable(true)]
        [Category("Device Settings")]
        [Description("Latency for discharge process between readings of two consecutive cells.")]
        public int Latency { get; set; }

        [Browsable(true)]
        [Category("Device Settings")]
        [DisplayName("M Mode")]
        [Description("Describes approach of transformation reading data.")]
        public Mmode Mmode { get; set; }

        [DisplayName("Frame Beginning Marked")]
        [Category("EldeDex Settings")]
        [Description("Whether or not the first byte of a frame is marked in leading bits when received from a device")]
        [Browsable(true)]
        public bool IsFrameBeginningMarked { get; set; }

        protected override void FillDeviceModel(DeviceSettings model)
        {
            // The base device fields are written first; the cast below throws if the model is not
            // EldedexSettings.
            base.FillDeviceModel(model);
            // A direct cast, so a model of another type throws InvalidCastException here after the
            // base fields are already written.
            EldedexSettings eldedexSettings = (EldedexSettings) model;
            eldedexSettings.IsFrameBeginningMarked = this.IsFrameBeginningMarked;
            eldedexSettings.Mmode = this.Mmode;
            eldedexSettings.Latency = this.Latency;
            eldedexSettings.Gain = this.Gain;
            eldedexSettings.Delay = this.Delay;
            eldedexSettings.FramesPerRequest = this.FramesPerRequest;
            eldedexSettings.UdpMode = this.UdpMode;
            eldedexSettings.WriteBufferSize = this.WriteBufferSize;
            // Copies whatever ReadBufferSize currently holds, which may be the value last computed
            // by the FramesPerRequest setter.
            eldedexSettings.ReadBufferSize = this.ReadBufferSize;
            eldedexSettings.StopBitsType = this.StopBitsType;
            eldedexSettings.DataBits = this.DataBits;
            eldedexSettings.ParityType = this.ParityType;
            eldedexSettings.BaudRate = this.BaudRate;
            eldedexSettings.BytesPerSensel = this.BytesPerSensel;
            eldedexSettings.Port = this.Port;
        }

        /// <summary>
        /// Backing fields for the two properties whose setters carry side effects.
        /// </summary>
        private string port;

        private int framesPerRequest;
    }
}
