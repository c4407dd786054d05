/*
 * Moves the frame-independent fields of session data between an ISessionData and an
 * MxSerializationInfo: Create(ISessionData) takes them from the session for saving, Serialize
 * writes them under the key constants, and Create(MxSerializationInfo) reads them back. Width and
 * height are stored as two ints, the units as an int, and the selections as a plain mask array
 * that loading rebuilds into a collection.
 */
using System.Drawing;
using System.Linq;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Sessions;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.Core.Files.Stos
{
    /// <summary>
    /// The part of a session's data that every kind of session data saves alike: everything but
    /// the frames. The names it is stored under are assumed; they must stay the same once
    /// sessions are saved with them.
    /// </summary>
    internal class BaseSessionDataSto
    {
        private const string FrameWidthKey = "FrameWidth";
        private const string FrameHeightKey = "FrameHeight";
        private const string UnitsKey = "Units";
        private const string DeviceKey = "Device";
        private const string SelectionsKey = "Selections";
        private const string FirmwareVersionKey = "FirmwareVersion";
        private const string DeviceSnKey = "DeviceSn";
        private const string SdkVersionKey = "SdkVersion";
        private const string CommentsKey = "Comments";

        public Size FrameSize { get; private set; }

        public BrisaVoDataUnits Units { get; private set; }

        public IEldedexDevice Device { get; private set; }

        public DrawnMaskCollection Selections { get; private set; }

        public string FirmwareVersion { get; private set; }

        public string DeviceSn { get; private set; }

        public string SdkVersion { get; private set; }

        public string Comments { get; private set; }

        public static BaseSessionDataSto Create(ISessionData data)
        {
            var sto = new BaseSessionDataSto
            {
                FrameSize = data.FrameSize,
                Units = data.Units,
                Device = data.Device,
                Selections = data.Selections,
                FirmwareVersion = data.FirmwareVersion,
                DeviceSn = data.DeviceSn,
                SdkVersion = data.SdkVersion,
                Comments = data.Comments
            };
            return sto;
        }

        /// <summary>
        /// The first saved mask is the full-frame mask the collection starts with.
        /// </summary>
        public static BaseSessionDataSto Create(MxSerializationInfo info)
        {
            // A stored value that is not a DrawnMask array fails this cast, and a null or empty
            // array makes masks[0] throw, so every saved session needs at least its first mask.
            var masks = (DrawnMask[])info.GetValue(SelectionsKey);
            // Example: saved masks [full, A, B] give a collection seeded with full, with A and
            // then B added after it.
            var selections = new DrawnMaskCollection(masks[0]);
            foreach (var mask in masks.Skip(1))
            {
                selections.Add(mask);
            }

            var sto = new BaseSessionDataSto
            {
                FrameSize = new Size(info.GetInt32(FrameWidthKey), info.GetInt32(FrameHeightKey)),
                Units = (BrisaVoDataUnits)info.GetInt32(UnitsKey),
                Device = (IEldedexDevice)info.GetValue(DeviceKey),
                Selections = selections,
                FirmwareVersion = info.GetString(FirmwareVersionKey),
                DeviceSn = info.GetString(DeviceSnKey),
                SdkVersion = info.GetString(SdkVersionKey),
                Comments = info.GetString(CommentsKey)
            };
            return sto;
        }

        /// <summary>
        /// Serialize and Create(MxSerializationInfo) must agree on keys and value types; a new
        /// field has to be added to both.
        /// </summary>
        public void Serialize(MxSerializationInfo info)
        {
            info.AddValue(FrameWidthKey, FrameSize.Width);
            info.AddValue(FrameHeightKey, FrameSize.Height);
            // Units are written as their number, so the enum members must keep their numeric
            // values for saved files to load the same.
            info.AddValue(UnitsKey, (int)Units);
            info.AddValue(DeviceKey, Device);
            // Masks are written in collection order, so the first one here is the one the reader
            // uses to seed the collection.
            info.AddValue(SelectionsKey, Selections.Masks.ToArray());
            info.AddValue(FirmwareVersionKey, FirmwareVersion);
            info.AddValue(DeviceSnKey, DeviceSn);
            info.AddValue(SdkVersionKey, SdkVersion);
            info.AddValue(CommentsKey, Comments);
        }
    }
}
