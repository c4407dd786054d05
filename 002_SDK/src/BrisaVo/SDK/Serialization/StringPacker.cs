/*
 * Writes and reads string content through ADataPacker's WriteString and ReadString, always with
 * UTF-16 (Encoding.Unicode), so data written here must be read back with the same encoding.
 */
using System;
using System.IO;
using System.Text;

namespace BrisaVo.SDK.Serialization
{
    /// <summary>
    /// String serializer that stores string value with default CLR serialization.
    /// </summary>
    sealed class StringPacker : ADataPacker
    {
        internal StringPacker(Stream stream) : base(stream) { }

        protected override void WriteContent(object value)
        {
            // The as cast turns any non-string value into null before it is written.
            WriteContent(value as string);
        }

        internal void WriteContent(String value)
        {
            WriteString(value, Encoding.Unicode);
        }

        protected override object ReadContent()
        {
            object value = ReadString(Encoding.Unicode);
            return value;
        }
    }
}
