/*
 * A drawn mask is a frame mask that also carries display and bookkeeping state: color, name,
 * shading, an active flag and a number. Factory methods build the full-frame mask and
 * single-sensel masks. applyOffsetAndCut crops a mask to a sub-window. Serialization writes and
 * reads Active, Color, Name and Shaded under fixed keys, on top of the base class's data. Equality
 * compares those settings and the size, but not the cell contents, so two masks with different
 * cells can still be equal.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.Core.Masks
{
    [SerializationGuid("55C86975-6BF1-4c0a-9265-D56E929B6A3F")]
    [SerializationVersion(1)]
    public class DrawnMask : FrameMask, IEquatable<DrawnMask>
    {
        /// <summary>
        /// This is public and mutable, so changing it alters the color of every full-frame mask
        /// created afterwards.
        /// </summary>
        public static Color RegularColor = Color.Black;
        private static readonly Color SENSOR_COLOR = Color.Red;
        private static readonly string SENSOR_NAME_PREFIX = "Sensel";
        private static readonly string FULL_FRAME_NAME = "Full frame";
        public static readonly string HEAL_MASK = "Healing mask";
        public static readonly string ACTIVE_MASK = "Active mask";
        public static readonly string FEET_PRINT = "Feet print";
        public static readonly string FIX_ZERO_MASK = "Fix zero mask";
        public static readonly string NON_MONOTONICITY = "Non-monotonic sensels";
        public static readonly string SENSEL_MASK = "Sensel mask";

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _active;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _no;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Color _color;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _shaded;

        public bool Active { get { return _active; } set { _active = value; } }

        public int No { get { return _no; } set { _no = value; } }

        [Description("Name of the mask.")]
        public string Name { get { return _name; } set { _name = value; } }

        [Description("Color to image mask.")]
        public Color Color { get { return _color; } set { _color = value; } }

        public bool Shaded { get { return _shaded; } set { _shaded = value; } }

        /// <summary>
        /// Outline the mask even when it is not shaded.
        /// </summary>
        public bool Border { get; set; }

        /// <summary>
        /// Tag of a mask the program makes for itself, such as SENSEL_MASK; null for user masks.
        /// </summary>
        public string Label { get; set; }

        public DrawnMask(Size maskSize, Color color, string name)
            : base(maskSize)
        {
            Color = color;
            Name = name;
            // New masks start shaded and inactive, since Active keeps its default of false.
            Shaded = true;
        }

        /// <summary>
        /// On top of the base copy, only Color, Name, Shaded and Active are copied; No, Border and
        /// Label keep their defaults.
        /// </summary>
        public DrawnMask(DrawnMask other)
            : base(other)
        {
            Color = other.Color;
            Name = other.Name;
            Shaded = other.Shaded;
            Active = other.Active;
        }

        public DrawnMask(FrameMask baseMask, Color color, string name)
            : this(baseMask.Size, color, name)
        {
            // The this(...) chain only sizes the mask, so the base content of baseMask is copied
            // here, while color and name come from the arguments.
            base.setEqualTo(baseMask);
        }

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        protected DrawnMask(MxSerializationInfo info)
            : base(info)
        {
            // Keys and types must match GetObjectData. Color is read back from its 32-bit ARGB
            // value.
            Active = info.GetBoolean(EldeDexCxInfoSerialization.DMActiveKey);
            Color = Color.FromArgb(info.GetInt32(EldeDexCxInfoSerialization.DMColorKey));
            Name = info.GetString(EldeDexCxInfoSerialization.DMNameKey);
            Shaded = info.GetBoolean(EldeDexCxInfoSerialization.DMShadedKey);
        }

        public static DrawnMask CreateFullFrameMask(Size maskSize)
        {
            // The initializer overrides the constructor's Shaded = true, so the full frame is
            // neither shaded nor active.
            DrawnMask fullFrameMask = new DrawnMask(maskSize, RegularColor, FULL_FRAME_NAME)
            {
                Shaded = false,
                Active = false
            };
            fullFrameMask.invert();
            return fullFrameMask;
        }

        /// <summary>
        /// This overloads the base setEqualTo rather than overriding it, so a call through a
        /// FrameMask-typed argument copies only the base data.
        /// </summary>
        public void setEqualTo(DrawnMask ot)
        {
            base.setEqualTo(ot);
            Color = ot.Color;
            Name = ot.Name;
            Shaded = ot.Shaded;
            Active = ot.Active;
        }

        public override FrameMask applyOffsetAndCut(Point fStart, Size maskSize)
        {
            // If the window is the whole mask, the same instance is returned rather than a copy,
            // so callers must not assume they own the result.
            if (fStart.X == 0 && fStart.Y == 0 && maskSize.Width == Width && maskSize.Height == Height)
            {
                return this;
            }

            // The window must lie fully inside this mask; X is checked against Width and Y against
            // Height.
            if (fStart.Y < 0 || fStart.Y + maskSize.Height > Height ||
                fStart.X < 0 || fStart.X + maskSize.Width > Width)
            {
                throw new MxWrongFrameSizeException(String.Format("Cannot cut the mask (size = {0}x{1}). " +
                                                                  "Start index {2}x{3} in the original mask (size = {4}x{5}) is incorrect.",
                                                                 maskSize.Height, maskSize.Width, fStart.X, fStart.Y, Height, Width));
            }

            DrawnMask ret = new DrawnMask(maskSize, this.Color, this.Name + " (cut)");
            for (int i = 0; i < ret.Height; ++i)
            {
                for (int j = 0; j < ret.Width; ++j)
                {
                    // Cells are stored row by row. For example, with Width 10, start (2,3) and
                    // window width 4, target cell i=1, j=2 lands at index 1*4+2=6 and reads source
                    // index (3+1)*10+(2+2)=44.
                    ret.data[i * maskSize.Width + j] =
                        this.data[(fStart.Y + i) * Width + (fStart.X + j)];
                }
            }
            ret.Shaded = Shaded;
            ret.Active = Active;

            return ret;
        }

        public static bool IsNameReserved(string name)
        {
            // The name must not be null, because Equals is called on it. The comparison is exact
            // and case-sensitive.
            return name.Equals(FULL_FRAME_NAME) ||
                name.Equals(DrawnMask.HEAL_MASK) ||
                name.Equals(DrawnMask.ACTIVE_MASK);
        }

        /// <summary>
        /// Is this mask a full-frame mask?
        /// </summary>
        public bool IsFullFrame { get { return No == 0; } }

        public static DrawnMask CreateSenselMask(Size maskSize, Point pos)
        {
            // Coordinates are shown 1-based; position (0,4) gives "Sensel (1; 5)".
            String name = String.Format("{0} ({1}; {2})", SENSOR_NAME_PREFIX, pos.X + 1, pos.Y + 1);
            DrawnMask ret = new DrawnMask(maskSize, SENSOR_COLOR, name);
            ret.Set(pos.X, pos.Y, true);
            ret.Active = true;
            ret.Label = SENSEL_MASK;

            return ret;
        }

        public bool IsSenselMask()
        {
            // This is decided only by the name prefix, not by Label, so any mask whose name starts
            // with the prefix counts. A null Name throws.
            return this.Name.StartsWith(SENSOR_NAME_PREFIX);
        }

        #region Serialization support

        public override void GetObjectData(MxSerializationInfo info)
        {
            // The base data is written first, so the deserialization constructor's base(info) call
            // can read it back before the fields here.
            base.GetObjectData(info);
            info.AddValue(EldeDexCxInfoSerialization.DMActiveKey, Active);
            info.AddValue(EldeDexCxInfoSerialization.DMColorKey, Color.ToArgb());
            info.AddValue(EldeDexCxInfoSerialization.DMNameKey, Name);
            info.AddValue(EldeDexCxInfoSerialization.DMShadedKey, Shaded);
        }

        #endregion

        #region Equality support

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return false;
            }
            DrawnMask lhs = other as DrawnMask;
            return lhs != null && this.Equals(lhs);
        }

        public bool Equals(DrawnMask other)
        {
            if (other == null)
            {
                return false;
            }

            // Cell data, No, Border and Label are not compared.
            return (this.Active == other.Active &&
                    this.Color.Equals(other.Color) &&
                    this.Height == other.Height &&
                    this.Width == other.Width &&
                    this.Name == other.Name &&
                    this.Shaded == other.Shaded);
        }

        public static bool operator ==(DrawnMask left, DrawnMask right)
        {
            // The casts to object keep these null tests from recursing into this operator; two
            // nulls compare equal.
            if (((object)left == null) || ((object)right == null))
            {
                return Object.Equals(left, right);
            }
            return left.Equals(right);
        }

        public static bool operator !=(DrawnMask left, DrawnMask right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            // Only Name is hashed, which stays consistent with Equals because equal masks have
            // equal names.
            return Name == null ?  0 : Name.GetHashCode();
        }

        public override string ToString()
        {
            // Color.Name gives the known color name, or a hex ARGB string for unnamed colors.
            return String.Format("Name = {0}, Color = {1}, Active = {2}",
                                 Name, Color.Name, Active);
        }

        #endregion
    }
}
