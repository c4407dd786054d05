/*
 * Writes and reads strings as UTF-16 through the base string helpers, so both directions must keep
 * Encoding.Unicode to round-trip. A non-string passed to WriteObject becomes null through the
 * cast.
 */
using System.IO;
using System.Text;
using BrisaVo.SDK.Serialization;

internal sealed class StringSerializer : StreamSerializer
{
    internal StringSerializer(Stream a) : base(a)
    {
    }

    protected override void WriteObject(object a)
    {
        this.WriteString2(a as string);
    }

    internal void WriteString2(string a)
    {
        this.WriteString(a, Encoding.Unicode);
    }

    protected override object ReadObject()
    {
        object result = this.ReadString(Encoding.Unicode);
        return result;
    }
}
