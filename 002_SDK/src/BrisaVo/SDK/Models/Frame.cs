/*
 * A grid of ushort sensel values kept in one flat array in row order (index y * Width + x), with a
 * timestamp, gain and delay, scale and units. The public constructors that take an array copy it,
 * so the frame owns its buffer, while GetArray hands out that live buffer and ToArray a copy.
 * GetObjectData writes the keys that the protected MxSerializationInfo constructor reads back, and
 * Clone goes through the copying constructor.
 */
using System;
using System.Drawing;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Models
{
    [Serializable]
	[SerializationVersion(1)]
    [SerializationGuid("EB67997D-D526-4035-8923-B73DF4203EB5")]
	public class Frame : IMxSerializable, IDataFrame, IFrame<ushort>, IDataFrameInfo
	{
		public Frame(Size size): this(size, DateTime.Now, GainDelay.Empty)
		{}

		/// <summary>
		/// The new buffer is zero-filled; gain and delay are kept both as the GainDelay pair and as
		/// separate properties.
		/// </summary>
		public Frame(Size size, DateTime timestamp, GainDelay gainDelay)
		{
			this.SetWidth(size.Width);
			this.SetHeight(size.Height);
			this.TimeStamp = timestamp;
			this._data = new ushort[this.Height * this.Width];
			this.GainDelay = gainDelay;
			this.Gain = gainDelay.Gain;
			this.Delay = gainDelay.Delay;
		}

		public Frame(Size size, ushort[] data, DateTime timestamp, GainDelay gainDelay)
			: this(size, timestamp, gainDelay)
		{
			// Copies size.Capacity() values, so data must hold at least that many; later changes
			// to the caller's array don't reach the frame.
			Array.Copy(data, this._data, size.Capacity());
		} 

		public Frame(Size size, ushort[] data): this(size, data, DateTime.Now, GainDelay.Empty)
		{ }

		public Frame(int width, int height, ushort[] data, DateTime timestamp, int gain, int delay)
			: this(new Size(width, height), data, timestamp, new GainDelay { Gain = gain, Delay = delay })
		{ }

		protected Frame(MxSerializationInfo info)
		{
			this.SetWidth(info.GetInt32("Width"));
			this.SetHeight(info.GetInt32("Height"));
			this.Scale = info.GetDouble("Scale");
			this.Units = (BrisaVoDataUnits)info.GetInt32("Units");
			this.Delay = info.Get("Delay", 0);
			this.Gain = info.Get("Gain", 0);

            this.GainDelay = new GainDelay { Gain = this.Gain, Delay = this.Delay };

            // TimeStamp may hold a DateTime or, when that read fails, a tick count that new
            // DateTime(long) turns back into a date.
            if (info.ContainsName("TimeStamp"))
			{
				try
				{
					this.TimeStamp = info.GetDateTime("TimeStamp");
				}
				catch (Exception)
				{
					this.TimeStamp = new DateTime(info.GetInt64("TimeStamp"));
				}
			}
			else
				this.TimeStamp = info.GetDateTime("TimeStamp");
			// data is either a two-dimensional ushort[,], block-copied into a flat buffer of Width
			// * Height values (2 bytes each), or a flat ushort[] taken over as is.
			var value = info.GetValue("data");
			if (value is ushort[,])
			{
				this._data = new ushort[this.Height * this.Width];
				Buffer.BlockCopy((ushort[,])value, 0, this._data, 0, Buffer.ByteLength(this._data));
			}
			else
				this._data = (ushort[])value;
		}

		/// <summary>
		/// Copies data through the array constructor, then Scale and Units; SubScale and Info are
		/// not carried over.
		/// </summary>
		protected Frame(Frame frm):this(frm.Size, frm._data, frm.TimeStamp, frm.GainDelay)	
		{
			this.Scale = frm.Scale;
			this.Units = frm.Units;
		}

		public int Delay { get; }

		public int Gain { get; }

		public GainDelay GainDelay { get; }


		private int _width;

		public int Width => this._width;

        private void SetWidth(int value)
        {
            this._width = value;
        }

        public double Scale { get; set; } = 1;

        public int SubScale { get; set; } = 0;
        /// <summary>
        /// No bounds check: an x past Width spills into the next row and an index past the array
        /// throws.
        /// </summary>
        public void Set(int x, int y, ushort value)
        {
            this._data[y * this._width + x] = value;
        }

        public void Set(Point p, ushort value)
        {
            this._data[p.Y * this._width + p.X] = value;
        }

		/// <summary>
		/// Indexes at or past the end read as 0 instead of throwing; e.g. in a 4x3 frame Get(5, 0)
		/// reads index 5, the cell (1, 1).
		/// </summary>
		public ushort Get(int x, int y)
		{
			if ((y * this._width + x) >= this._data.Length)
				return 0;

			return this._data[y * this._width + x];
		}

		public ushort Get(int pos)
		{
			if (pos >= this._data.Length)
				return 0;

			return this._data[pos];
		}

		public ushort Get(Point p)
		{
			if ((p.Y * this._width + p.X) >= this._data.Length)
				return 0;

			return this._data[p.Y * this._width + p.X];
		}

		/// <summary>
		/// The live buffer: writing to it changes the frame.
		/// </summary>
		public ushort[] GetArray()
		{
			return this._data;
		}

		/// <summary>
		/// Values at or below value print as " ----", others right-aligned in four characters; each
		/// cell is followed by two spaces.
		/// </summary>
		public void PrintFrame(ushort value = 0)
		{
			for (int i = 0; i < this.Height; i++)
			{
				for (int j = 0; j < this._width; j++)
				{
					ushort v = this.Get(j, i);
					if (v > value )
					{
						Console.Write($@"{v, 4}");
					}
					else
					{
						Console.Write(@" ----");
					}
					Console.Write("  ");
				}
				Console.WriteLine();
			}
		}

		private int _height;

		public int Height => this._height;

        private void SetHeight(int value)
        {
            this._height = value;
        }

		public Size Size => new Size(_width,  this.Height);

		public BrisaVoDataUnits Units { get; set; }

        public DateTime TimeStamp { get; set; }

		/// <summary>
		/// Reallocates only when sizes differ, then copies every value; Scale and TimeStamp follow
		/// the source, while Units, Gain and Delay stay.
		/// </summary>
		public void SyncFrom(IDataFrame source)
		{
			var arr = source.GetArray();
			if (source.Size != this.Size)
			{
				this.SetHeight(source.Height);
				this.SetWidth(source.Width);
				this._data = new ushort[this.Height * this.Width];
			}
			for (var i = 0; i < this._data.Length; i++)
			{
				this._data[i] = arr[i];
			}
			this.Scale = source.Scale;
			this.TimeStamp = source.TimeStamp;
		}

		/// <summary>
		/// SubScale and Info are not written, so they come back at their defaults.
		/// </summary>
		public virtual void GetObjectData(MxSerializationInfo info)
		{
			info.AddValue("Width", this.Width);
			info.AddValue("Height", this.Height);
			info.AddValue("Scale", this.Scale);
			info.AddValue("Units", (int)this.Units);
			info.AddValue("TimeStamp", this.TimeStamp);
			info.AddValue("Gain", this.Gain);
			info.AddValue("Delay", this.Delay);
			info.AddValue("data", this._data);
		}

        public virtual IDataFrame Clone()
        {
            IDataFrame result = new Frame(this);
            return result;
        }

		/// <summary>
		/// Same metadata with new zeroed data of the given size; values are not copied.
		/// </summary>
		public IDataFrame Clone(Size size)
		{
			IDataFrame result = new Frame(size, TimeStamp, this.GainDelay) {Scale = this.Scale, Units = this.Units};
            return result;
		}

        public ushort[] ToArray()
        {
            ushort[] result = (ushort[])_data.Clone();
            return result;
        }

		public void SetAll(Func<ushort, Point, ushort> func)
		{
			for (int y = 0; y < this.Height; y++)
				for (int x = 0; x < this._width; x++)
					this._data[y * this._width + x] = func(this._data[y * this._width + x], new Point(x, y));
		}

		public virtual string Info { get; set; }

		public override string ToString()
		{
			string result = $"Measure in {this.Units} with Scale: {this.Scale}";

			return result;
		}

		private ushort[] _data;
    }
}
