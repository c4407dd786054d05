/*
 * Declares a class with no members and no base type other than object.
 */
namespace BrisaVo.SDK.Serialization
{
    class SerializeAttribute
    {
    }
}
