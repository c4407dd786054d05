/*
 * Internal contract that packs an object, optionally under a name, and unpacks one.
 */
namespace BrisaVo.SDK.Serialization
{
    internal interface IDataPacker
    {
        void Pack(object data);

        void Pack(object data, string objectName);

        object UnPack();
    }
}
