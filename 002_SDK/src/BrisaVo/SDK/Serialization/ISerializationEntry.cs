/*
 * Named, settable value entry that reports its object Type and a byte type ID.
 */
using System;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Serialization
{
    internal interface ISerializationEntry
    {
        String Name { get; set; }
        Object Value { get; set; }

        Type ObjectType { get; }
        byte TypeID { get; }
    }
}
