/*
 * Holds an unprocessed calibration frame and its LogUs-processed counterpart, either of which may
 * be absent. Pixel reads go to the processed frame when it exists. Size, Type and Psi describe the
 * raw frame first and fall back to the processed one, with zero defaults when both are missing.
 */
using System;
using System.Drawing;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.Core.Calibration
{
    public class CalibrationPair
    {
        private ICalibrationFrame raw;

        private ICalibrationFrame processed;

        private string description;

        public ICalibrationFrame Frame => Processed ?? Raw;

        public ICalibrationFrame Raw
        {
            get
            {
                return raw;
            }
            set
            {
                raw = value;
            }
        }

        public ICalibrationFrame Processed
        {
            get
            {
                return processed;
            }
            set
            {
                processed = value;
            }
        }

        /// <summary>
        /// With neither frame set, Size is default(Size), i.e. 0 by 0, and Psi below is 0.0.
        /// </summary>
        public Size Size => (Raw != null) ? Raw.Size : Processed?.Size ?? default(Size);

        public CalibrationFrameType Type
        {
            get
            {
                return (Raw != null) ? Raw.Type : (Processed?.Type ?? default(CalibrationFrameType));
            }
            // Setting Type writes to each frame that exists, so both report the same type; with
            // neither set, the value is dropped.
            set
            {
                if (Raw != null)
                {
                    Raw.Type = value;
                }
                if (Processed != null)
                {
                    Processed.Type = value;
                }
            }
        }

        public double Psi => (Raw != null) ? Raw.Psi : (Processed?.Psi ?? 0.0);

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        public CalibrationPair()
        {
        }

        /// <summary>
        /// The constructor sorts a frame by its Units: LogUs frames become Processed, frames whose
        /// Units is the enum's zero value become Raw, and any other unit throws EldedexException.
        /// </summary>
        public CalibrationPair(ICalibrationFrame frame)
        {
            if (frame.Units == BrisaVoDataUnits.LogUs)
            {
                Processed = frame;
            }
            else
            {
                if (frame.Units != 0)
                {
                    throw new EldedexException(string.Format("Frame has unknown data unit {0}", frame.Units));
                }
                Raw = frame;
            }
        }

        /// <summary>
        /// Both Get overloads read through Frame, so they return processed data when present and
        /// throw a NullReferenceException if neither frame is set.
        /// </summary>
        public ushort Get(int x, int y)
        {
            return Frame.Get(x, y);
        }

        public ushort Get(Point p)
        {
            return Frame.Get(p);
        }

        public override string ToString()
        {
            // A non-empty Description replaces the generated text. Otherwise the text is built
            // from the raw frame, or from the processed frame's own ToString, or is Uninitialized.
            if (!Description.IsNotEmpty())
            {
                string str;
                if (Raw != null)
                {
                    str = $"Type={Raw.Type}(Gain={Raw.Gain}, Delay={Raw.Delay}, Psi={Psi}, Units={Raw.Units})";
                    if (Processed != null)
                    {
                        str += $", Processed Units={Processed.Units}";
                    }
                }
                else
                {
                    str = (Processed != null) ? $"{Processed}" : "Uninitialized";
                }
                return str;
            }
            return Description;
        }
    }
}
