/*
 * A width and height in doubles, serialized under the keys Height and Width and compared by exact
 * equality of both values. The setters ignore values of 0 or below, e.g. setting Width to -1 keeps
 * the old width, but the constructor and the default value are not checked, so a RealSize can
 * still hold 0 or negative sizes.
 */
using System;
using System.ComponentModel;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK
{
	[SerializationVersion(1),
     SerializationGuid("30282BE8-7A18-4c28-95C5-AC6E473564A5")]
	[Description("Expand to see the size.")]
	[TypeConverter(typeof(RealSizeConverter))]
	public struct RealSize : IMxSerializable, IEquatable<RealSize>
	{
		public RealSize(double width, double height)
		{
			this._height = height;
			this._width = width;
		}

		/// <summary>
		/// Rebuilds the value from the keys GetObjectData writes.
		/// </summary>
		private RealSize(MxSerializationInfo info)
		{
			this._height = info.GetDouble("Height");
			this._width = info.GetDouble("Width");
		}

		[DisplayName("Width")]
		public double Width
		{
			get
			{
				var result = this._width;
				return result;
			}
			set
			{
				if (value > 0)
				{
					this._width = value;
				}
			}
		}

		[DisplayName("Height")]
		public double Height
		{
			get
			{
				var result = this._height;
				return result;
			}
			set
			{
				if (value > 0)
				{
					this._height = value;
				}
			}
		}

		public void GetObjectData(MxSerializationInfo info)
		{
			info.AddValue("Height", this.Height);
			info.AddValue("Width", this.Width);
		}

        public override bool Equals(object obj)
        {
            bool result;
            if (obj == null || !(obj is RealSize))
            {
                result = false;
            }
            else
            {
                result = this.Equals((RealSize) obj);
            }
            return result;
        }

        /// <summary>
        /// Exact double comparison, so a width of 0.1 + 0.2 differs from 0.3.
        /// </summary>
        public bool Equals(RealSize obj)
        {
            bool result = (obj.Height == this.Height && obj.Width == this.Width);
            return result;
        }

        public static bool operator ==(RealSize a, RealSize b)
        {
            bool result;
            if (a == null || b == null)
            {
                result = object.Equals(a, b);
            }
            else
            {
                result = a.Equals(b);
            }
            return result;
        }

        /// <summary>
        /// Defined through ==, so the two operators always give opposite results.
        /// </summary>
        public static bool operator !=(RealSize a, RealSize b)
        {
            bool result = !(a == b);
            return result;
        }

        public override int GetHashCode()
        {
            int result = base.GetHashCode();
            return result;
        }

        private double _width;

		private double _height;
	}
}
