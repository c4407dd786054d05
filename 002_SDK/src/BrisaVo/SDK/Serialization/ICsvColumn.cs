/*
 * CSV column for T: its name, text formatting, update from row fields and header lookup.
 */
using System;

namespace BrisaVo.SDK.Serialization
{
    internal interface ICsvColumn<T>
    {
        String Name { get; }

        String Get(T value);

        void Update(T value, String[] values);

        void FindColumnByName(String[] columnNames);
    }
}
