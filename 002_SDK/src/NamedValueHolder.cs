/*
 * Holds a named value-type value and a source byte behind INamedValue; the two-argument
 * constructor sets the source to 0.
 */
using System;

struct NamedValueHolder : INamedValue {
    byte source;
    ValueType value;
    string name;
    internal NamedValueHolder(string name, ValueType value) : this(name, value, 0) { }
    internal NamedValueHolder(string name, ValueType value, byte source) {
        this.name = name;
        this.value = value;
        this.source = source;
    }

    public string Name {
        get {
            string result = name;
            return result;
        }
        set { name = value; }
    }

    public object Value {
        get {
            object result = value;
            return result;
        }
        // The cast throws InvalidCastException for a reference-type object such as a string. A
        // null value passes the cast and makes Type return null.
        set { this.value = (ValueType)value; }
    }

    public Type Type {
        get {
            Type result = value == null ? null : value.GetType();
            return result;
        }
    }

    public byte Source {
        get {
            byte result = source;
            return result;
        }
    }
}
