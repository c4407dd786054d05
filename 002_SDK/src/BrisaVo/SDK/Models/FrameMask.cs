/*
 * A per-sensel on/off mask laid out like Frame: one flat bool array in row order, index y * width
 * + x. Masks come from a size, a frame (cells with nonzero values), a constant, a rectangle or
 * another mask, and are combined with And and Or, inverted, counted, copied and cut to a window;
 * FrameExtension sums use them to pick cells. GetObjectData and the protected MxSerializationInfo
 * constructor use the same Width, Height and data keys as Frame. Invert(), static Or and Clone
 * return new masks, while Invert(Rectangle), invert, And, Or and Clean change this one in place.
 */
using System;
using System.Drawing;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Models
{
    [SerializationVersion(1)]
    [SerializationGuid("3A4E350A-757A-4cd4-8617-373D383318C9")]
    public class FrameMask : IMxSerializable, IFrame<bool>
    {
        /// <summary>
        /// Row-major flags shaped by width and height; no accessor checks bounds.
        /// </summary>
        protected bool[] data;

        protected int width;

        protected int height;

        /// <summary>
        /// Only set and read through SetName and GetName; neither serialized nor copied by the
        /// copying constructor.
        /// </summary>
        protected string name;

        public FrameMask(Size size)
        {
            this.width = size.Width;
            this.height = size.Height;
            this.data = new bool[this.height * this.width];
        }

        public FrameMask(IDataFrame frm)
            : this(frm.Size)
        {
            IFrame<ushort> values = frm;
            for (int y = 0; y < this.Height; y++)
            {
                for (int x = 0; x < this.Width; x++)
                {
                    // Any value of 1 or more marks the cell, so only zero cells stay off.
                    this.Set(x, y, values.Get(x, y) >= 1);
                }
            }
        }

        /// <summary>
        /// With false this matches the plain size constructor, since new bool arrays start false.
        /// </summary>
        public FrameMask(Size size, bool initialValue): this(size)
        {
            for (int y = 0; y < this.height; y++)
            {
                for (int x = 0; x < this.width; x++)
                {
                    this.data[y * this.width + x] = initialValue;
                }
            }
        }
        
        public FrameMask(Size size, Rectangle r): this(size)
        {
            // Only the right and bottom edges are clipped; e.g. size 4x4 and r = (2, 1, 5, 2) give
            // maxX = min(7, 4) = 4 and maxY = 3, setting x 2..3 on rows 1..2. r.X and r.Y are used
            // as given.
            int maxX = Math.Min(r.Right, size.Width);
            int maxY = Math.Min(r.Bottom, size.Height);
            int x = r.X;
            while (x < maxX)
            {
                int y = r.Y;
                while (y < maxY)
                {
                    this.Set(x, y, true);
                    y++;
                }
                x++;
            }
        }

        public FrameMask(FrameMask frame): this(frame.Size)
        {
            // The length matches the source because this mask's size was taken from it.
            Array.Copy(frame.data, 0, this.data, 0, data.Length);
        }

        protected FrameMask(MxSerializationInfo info)
        {
            this.width = info.GetInt32("Width");
            this.height = info.GetInt32("Height");
            var value = info.GetValue("data");
            // Accepts a two-dimensional bool[,] (block-copied, one byte per flag) or a flat
            // bool[].
            if (value is bool[,])
            {
                this.data = new bool[this.height * this.width];
                Buffer.BlockCopy((bool[,])value, 0, this.data, 0, Buffer.ByteLength(this.data));
            }
            else
                this.data = (bool[])info.GetValue("data");
        }

        /// <summary>
        /// Returns a new inverted mask and leaves this one unchanged; invert() flips in place.
        /// </summary>
        public FrameMask Invert()
        {
            var result = new FrameMask(this);
            for (int i = 0; i < this.data.Length; i++)
            {
                result.data[i] = !this.data[i];
            }
            return result;
        }

        public int Width => this.width;

        public Size Size => new Size(this.width, this.height);


        public void Set(int x, int y, bool value)
        {
            this.data[y * this.width + x] = value;
        }

        public void Set(Point p, bool value)
        {
            this.data[p.Y * this.width + p.X] = value;
        }

        public bool Get(int x, int y)
        {
            var result = this.data[y * this.width + x];
            return result;
        }

        public bool Get(int pos)
        {
            var result = this.data[pos];
            return result;
        }

        public bool IsActive(Point p) => Get(p);

        public bool Get(Point p)
        {
            var result = this.data[p.Y * this.width + p.X];
            return result;
        }

        public int Height => this.height;


        /// <summary>
        /// Same live array as GetArray.
        /// </summary>
        public bool[] getMask()
        {
            var result = this.data;
            return result;
        }

        /// <summary>
        /// True also for a mask with no cells.
        /// </summary>
        public bool isEmpty()
        {
            foreach (var d in this.data)
            {
                if (d)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reallocates dest's array when sizes differ, then copies source.Size.Capacity() flags.
        /// </summary>
        public static void Copy(FrameMask source, FrameMask dest)
        {
            if ((dest.Height != source.Height) || (dest.Width != source.Width))
            {
                dest.data = new bool[source.Height * source.Width];
            }
            Array.Copy(source.data, dest.data, source.Size.Capacity());
        }

        public virtual void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("Width", this.Width);
            info.AddValue("Height", this.Height);
            info.AddValue("data", this.data);
        }

        /// <summary>
        /// In place and unclipped: the rectangle must lie inside the mask, or Set throws or reaches
        /// into another row.
        /// </summary>
        public void Invert(Rectangle r)
        {
            int maxY = r.Top + r.Height;
            int maxX = r.Left + r.Width;
            for (int y = r.Top; y < maxY; y++)
            {
                for (int x = r.Left; x < maxX; x++)
                {

                    this.Set(x, y, !this.data[y * this.width + x]);
                }
            }
        }

        /// <summary>
        /// Flips every flag in place.
        /// </summary>
        public void invert()
        {
            Invert(new Rectangle(0, 0, this.width, this.height));
        }

        /// <summary>
        /// Takes over the flags of a mask of the same size.
        /// </summary>
        public void setEqualTo(FrameMask other)
        {
            Copy(other, this);
        }

        public void Clean()
        {
            Array.Clear(this.data, 0, data.Length);
        }
        
        public int GetActiveSenselsCount()
        {
            return System.Linq.Enumerable.Count(this.data, e => e);
        }

        /// <summary>
        /// Intersection in place; a size mismatch throws MxWrongFrameSizeException before anything
        /// changes.
        /// </summary>
        public void And(FrameMask m1)
        {
            if ((m1.Width != this.Width) || (m1.Height != this.Height))
            {
                throw new MxWrongFrameSizeException(
                    $"Mask have wrong size! Expected ({this.Width}x{this.Height}), actual ({m1.Width}x{m1.Height})");
            }

            for (int i = 0; i < this.data.Length; i++)
            {
                this.data[i] = this.data[i] && m1.data[i];
            }
        }
        /// <summary>
        /// Changes this mask in place to the union with m1. Sizes must match exactly.
        /// </summary>
        public void Or(FrameMask m1)
        {
            if ((m1.Width != this.Width) || (m1.Height != this.Height))
            {
                throw new MxWrongFrameSizeException(
                    $"Mask have wrong size! Expected ({this.Width}x{this.Height}), actual ({m1.Width}x{m1.Height})");
            }

            for (int i = 0; i < this.data.Length; i++)
            {
                this.data[i] = this.data[i] || m1.data[i];
            }
        }

        /// <summary>
        /// A null side returns the other mask itself, not a copy, and two nulls give null;
        /// otherwise a new mask holds the union.
        /// </summary>
        public static FrameMask Or(FrameMask m1, FrameMask m2)
        {
            if (m1 == null)
            {
                return m2;
            }
            if (m2 == null)
            {
                return m1;
            }
            if ((m1.Width != m2.Width) || (m1.Height != m2.Height))
            {
                throw new MxWrongFrameSizeException(
                    $"Mask have wrong size! Expected ({m2.Width}x{m2.Height}), actual ({m1.Width}x{m1.Height})");
            }
            FrameMask result = new FrameMask(m1.Size);
            for (int i = 0; i < result.data.Length; i++)
            {
                result.data[i] = (m1.data[i] || m2.data[i]);
            }
            return result;
        }

        /// <summary>
        /// Cuts the window at location with the given size; for the origin and this mask's full
        /// size it returns this same instance, so writes to the result change this mask.
        /// </summary>
        public virtual FrameMask applyOffsetAndCut(Point location, Size size)
        {
            if ((location.X == 0) && (location.Y == 0) && (size.Width == this.Width) && (size.Height == this.Height))
            {
                return this;
            }

            // Windows reaching past the bottom or right edge, or starting above the top, throw.
            if ((location.Y < 0) || (location.Y + size.Height > this.Height) || (location.Y < 0) || (location.X + size.Width > Width))
            {
                throw new MxWrongFrameSizeException(
                    $"Mask have wrong size! Expected ({size.Height}x{size.Width}) and start from ({location.X}, {location.Y}) " +
                    $"Mask parameters ({this.Height}x{this.Width})");
            }
            var result = new FrameMask(size);
            for (int y = 0; y < result.Height; y++)
            {
                for (int x = 0; x < result.Width; x++)
                {
                    // E.g. in a 4-wide mask, location (1, 1) maps result cell (0, 0) to source
                    // index (1 + 0) * 4 + 1 = 5.
                    result.data[y * size.Width + x] = this.data[(location.Y + y) * this.width + (location.X + x)];
                }
            }
            return result;
        }

        public void SetName(string name)
        {
            this.name = name;
        }

        public string GetName()
        {
            var result = this.name;
            return result;
        }

        /// <summary>
        /// A full copy of the flags; the name is not copied.
        /// </summary>
        public FrameMask Clone()
        {
            FrameMask result = new FrameMask(this);
            return result;
        }

        public bool[] GetArray()
        {
            return this.data;
        }
    }
}
