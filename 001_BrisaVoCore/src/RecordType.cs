/*
 * Byte-sized record kinds with explicit values: dynamic, loop and timed.
 */
namespace BrisaVo.Core
{
    public enum RecordType : byte
    {
        Dynamic = 0,
        Loop = 1,
        Timed = 2
    }
}
