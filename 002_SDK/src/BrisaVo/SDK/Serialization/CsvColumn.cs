/*
 * Binds one CSV column to a property of T. Get reads the property and turns it into text through
 * an IValueSerializer, and Update parses the column's text from a row and sets the property.
 * FindColumnByName must be called with the header row before Update so the column knows its
 * position. The column name defaults to the property name, and the serializer is looked up from
 * the property's type if none is given.
 */
using BrisaVo.SDK.Extensions;
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reflection;

namespace BrisaVo.SDK.Serialization
{
    class CsvColumn<T> : ICsvColumn<T>
    {
        private readonly IValueSerializer valueSerializer;
        private readonly PropertyInfo property;
        /// <summary>
        /// Starts at 0, so Update before FindColumnByName reads the first cell; it is -1 after a
        /// header search with no match.
        /// </summary>
        private int columnIndex;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string name;

        public CsvColumn(Expression<Func<T, object>> propertyExpression)
            : this(propertyExpression, null, null)
        {}

        public CsvColumn(Expression<Func<T, object>> propertyExpression, IValueSerializer valueSerializer)
            : this(propertyExpression, null, valueSerializer)
        {}

        public CsvColumn(Expression<Func<T, object>> propertyExpression, string name, IValueSerializer valueSerializer)
        {
            this.valueSerializer = valueSerializer;
            this.property = propertyExpression.GetProperty();
            this.name = name;

            // Checks Name, so both null and an empty string fall back to the property's own name.
            if (string.IsNullOrEmpty(this.Name))
            {
                this.name = this.property.Name;
            }

            if (this.valueSerializer == null)
            {
                this.valueSerializer = new ValueSerilizerFinder().Find(this.property.PropertyType);
            }
        }

        public CsvColumn(Expression<Func<T, object>> propertyExpression, string name)
            : this(propertyExpression, name, null)
        {}
       
        public string Name
        {
            get 
            { 
                return name; 
            }
        }

        public string Get(T item)
        {
            var value = property.GetValue(item);
            var result = valueSerializer.Serialize(value);

            return result;
        }

        public void Update(T item, string[] representations)
        {
            // A column missing from the header leaves the property unchanged.
            if (columnIndex < 0)
            {
                return;
            }
            // The row must have an entry at columnIndex, or indexing throws.
            var representation = representations[columnIndex];
            var value = valueSerializer.Deserialize(representation);

            property.SetValue(item, value);
        }

        public void FindColumnByName(string[] columnsNames)
        {
            // Matching is exact and case-sensitive; with duplicate header names the first one
            // wins.
            columnIndex = Array.FindIndex(columnsNames, str => str == this.Name);
        }
    }

}
