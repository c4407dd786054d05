using System;
using System.Drawing;
using System.Text;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Tools;

namespace BrisaVo.SDK.Serialization
{
    /// <summary>
    /// Class for CSV serializing of BrisaVo dataframes.
    /// </summary>
    internal class FrameCsvSerializer : IFrameCsvSerializer
    {
        /// <summary>
        /// Field delimiter.
        /// </summary>
        readonly string separator;
        /// <summary>
        /// CSV writer designed to handle double-quoted strings in delimited output.
        /// </summary>
        readonly CsvWriter CSVWriter;

        /// <summary>
        /// Constructor that sets the output field delimiter.
        /// </summary>
        /// <param name="_separator">separator string for delimited output</param>
        public FrameCsvSerializer( string _separator )
        {
            // The same delimiter goes to the field writer and to the combined header, so header
            // and data rows split on the same string.
            separator = _separator;
            CSVWriter = new CsvWriter(_separator);
        }

        /// <summary>
        /// Gets header string for filtered matrix
        /// </summary>
        /// <param name="frame">Frame object</param>
        /// <param name="mask">Pixel selector</param>
        /// <returns>Header string</returns>
        public string GetHeader(IDataFrame frame, FrameMask mask = null)
        {
            // Frame fields come before matrix fields, matching the order Serialize writes them in.
            string headerStr = CSVWriter.Combine( GetFrameHeader( frame ), GetMatrixHeader<ushort>(frame, mask) );
            return headerStr;
        }

        /// <summary>
        /// Factory method for creating new serializer instance.
        /// </summary>
        /// <param name="frame">Object to serialize.</param>
        /// <param name="mask">Pixel selector.</param>
        /// <param name="withHeader">Insert header-string indicator.</param>
        /// <returns>String presentation of object.</returns>
        public string Serialize( IDataFrame frame, FrameMask mask = null, bool withHeader = false )
        {
            string header = string.Empty;
            if ( withHeader )
            {
                // The header takes its own line; the data row that follows carries no line ending.
                header = GetHeader( frame, mask ) + Environment.NewLine;
            }

            // Every field, the last matrix cell included, ends with the separator, so the row ends
            // with a trailing delimiter.
            string resStr = header + GetFrameStr( frame ) + GetMatrixStr( frame, mask );
            return resStr;
        }

        /// <summary>
        /// Restores matrix from a string.
        /// </summary>
        /// <param name="frameStr">Delimited frame string</param>
        /// <param name="frameHeight">Frame height</param>
        /// <param name="frameWidth">Frame width</param>
        /// <returns>Restored matrix object.</returns>
        public Frame Deserialize( string frameStr, int frameHeight, int frameWidth )
        {
            if ( string.IsNullOrWhiteSpace( frameStr ) )
            {
                return null;
            }
            // Splits on the separator used for writing, and the fixed
            // indexes assume a row with no calibration prefix.
            var fields = frameStr.Split( new[] { separator }, StringSplitOptions.None );
            var timeStamp = new DateTime( long.Parse( fields[ 0 ] ) );
            var scale = double.Parse( fields[ 3 ] );
            var gain = int.Parse( fields[ 4 ] );
            var delay = int.Parse( fields[ 5 ] );
            var resFrame = new Frame( new Size( frameWidth, frameHeight ), timeStamp, new GainDelay { Gain = gain, Delay = delay } )
            {
                Scale = scale
            };
            for ( var j = 0; j < frameHeight; j++ )
            {
                for ( var i = 0; i < frameWidth; i++ )
                {
                    // Pixel values start at field 6, after the delay, where Serialize
                    // puts them. Stored values are multiplied back by scale and
                    // rounded half up, for example 1.234 at scale 100 gives 123.9, stored as 123.
                    resFrame.Set( i, j, (ushort)( double.Parse( fields[ 6 + j * frameWidth + i ] ) * scale + 0.5 ) );
                }
            }

            return resFrame;
        }

        /// <summary>
        /// Gets matrix header string for filtered matrix
        /// </summary>
        /// <typeparam name="T">Type of frame pixels</typeparam>
        /// <param name="frame">Frame object</param>
        /// <param name="mask">Pixel selector</param>
        /// <returns>Matrix header string</returns>
        public string GetMatrixHeader<T>( IFrame<T> frame, FrameMask mask = null )
        {
            StringBuilder sb = new StringBuilder();

            for ( var j = 0; j < frame.Height; j++ )
            {
                for ( var i = 0; i < frame.Width; i++ )
                {
                    // A null mask selects every pixel; the header must use the same mask as the
                    // data row, or the columns will not line up.
                    if ( mask == null || mask.Get( i, j ) ) {
                        // Names are one-based, column before row, so pixel (0, 2) becomes M_1_3.
                        sb.Append( string.Format( "M_{0}_{1}{2}", i + 1, j + 1, separator ) );
                    }
                }
            }
            string headerMatrixStr = sb.ToString();
            return headerMatrixStr;
        }

        /// <summary>
        /// Gets Csv string of the frame information
        /// </summary>
        /// <param name="frame">Frame</param>
        /// <returns>String</returns>
        private string GetFrameStr( IDataFrame frame )
        {
            StringBuilder sb = new StringBuilder();

            CalibrationFrame calibrationFrame = frame as CalibrationFrame;

            if ( calibrationFrame != null )
            {
                // Calibration frames put four extra fields in front of the common ones; empty
                // strings keep a slot for a null creep target or timer.
                sb.Append( calibrationFrame.Type )
                    .Append( separator )
                    .Append( calibrationFrame.Psi.ToString( "0.00" ) )
                    .Append( separator )
                    .Append( calibrationFrame.CreepTargetPsi?.ToString() ?? string.Empty )
                    .Append( separator )
                    .Append( calibrationFrame.Timer?.ToString( "0.0" ) ?? string.Empty )
                    .Append( separator );
            }
            // The timestamp goes out as raw ticks, not as a date string.
            sb.Append( frame.TimeStamp.Ticks )
                .Append( separator )
                .Append( frame.Height )
                .Append( separator )
                .Append( frame.Width )
                .Append( separator )
                .Append( frame.Scale )
                .Append( separator )
                .Append( frame.Gain )
                .Append( separator )
                .Append( frame.Delay )
                .Append( separator );
            return sb.ToString();
        }


        /// <summary>
        /// Gets Csv string presentation of the table
        /// </summary>
        /// <param name="frame">Frame</param>
        /// <param name="mask">Pixel selector</param>
        /// <returns>String</returns>
        private string GetMatrixStr( IDataFrame frame, FrameMask mask )
        {
            double scale = GetMatrixScale( frame );
            string format = GetMatrixStringValueFormat( frame );

            var sb = new StringBuilder();

            for ( var j = 0; j < frame.Height; j++ )
            {
                for ( var i = 0; i < frame.Width; i++ )
                {
                    if ( mask != null && !mask.Get( i, j ) )
                    {
                        continue;
                    }

                    // Assumes every IDataFrame written here is also an IFrame<ushort>; anything
                    // else throws an InvalidCastException.
                    var value = ( (IFrame<ushort>)frame ).Get( i, j );
                    //Round results to 0.001
                    sb.Append( ( value / scale ).ToString( format ) ).Append( separator );
                }
            }

            string resultStr = sb.ToString();
            return resultStr;
        }

        /// <summary>
        /// Gets the format of string representation of the matrix elements
        /// </summary>
        /// <param name="frame">Frame instance</param>
        /// <returns>String format</returns>
        private string GetMatrixStringValueFormat( IDataFrame frame )
        {
            var format = frame.Units == BrisaVoDataUnits.RAW ? "0." : "0.000";
            return format;
        }


        /// <summary>
        /// Gets the frame scale for multiplication
        /// </summary>
        /// <param name="frame">Frame instance</param>
        /// <returns>Frame scale</returns>
        private double GetMatrixScale( IDataFrame frame )
        {
            double scale;

            if ( frame.Units == BrisaVoDataUnits.RAW )
            {
                scale = 1;
            }
            else
            {
                var calibrationFrame = frame as CalibrationFrame;

                // Mask calibration frames keep their values unscaled even when the units are not
                // raw.
                if ( ( calibrationFrame != null ) && ( calibrationFrame.Type == CalibrationFrameType.Mask ) )
                {
                    scale = 1;
                }
                else
                {
                    scale = frame.Scale;
                }
            }
            return scale;
        }


        /// <summary>
        /// Gets CSV header string of the frame information
        /// </summary>
        /// <param name="frame">Frame object</param>
        /// <returns>Header string</returns>
        private string GetFrameHeader( IDataFrame frame )
        {
            string headerStr = CSVWriter.Combine( "TimeCode", "Height", "Width", "Scale", "Gain", "Delay" );

            CalibrationFrame calibrationFrame = frame as CalibrationFrame;
            if ( calibrationFrame != null )
            {
                // The calibration columns go in front, matching the field order GetFrameStr
                // writes.
                headerStr = CSVWriter.Combine( "CalibrationType", "TargetPSI", "CreepTargetPsi", "Timer", headerStr );

            }
            return headerStr;
        }


        /// <summary>
        /// Detects a header row by the TimeCode column name, which no data row contains.
        /// </summary>
        public bool IsFrameHeader( string headerStr )
        {
            bool resultBool = ( headerStr != null ) && ( headerStr.Contains( "TimeCode" ) );
            return resultBool;
        }
    }
}
