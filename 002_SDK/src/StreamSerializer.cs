/*
 * Writes and reads values over a stream in a simple binary layout. Serialize emits a type tag
 * byte, the ASCII name and a zero terminator, then calls the WriteFields and WriteObject hooks;
 * Deserialize calls ReadFields and then ReadObject. Here the hooks do nothing and ReadObject
 * returns null, so subclasses supply the object format from the primitive readers and writers.
 * Integers use BitConverter's machine byte order, strings carry a 16-bit length prefix, and type
 * identities are counted lists of GUIDs.
 */
using BrisaVo.SDK.Serialization;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

internal class StreamSerializer : ValueWriter
{
  protected Stream Stream;

  internal StreamSerializer(Stream stream) => this.Stream = stream;

  public void Serialize(object o) => this.Serialize(o, string.Empty);

  public void Serialize(object o, string name)
  {
    this.WriteNamed(name, o);
    this.WriteFields(o);
    this.WriteObject(o);
  }

  public object Deserialize()
  {
    this.ReadFields();
    return this.ReadObject();
  }

  protected virtual void WriteObject(object o)
  {
  }

  protected virtual void WriteFields(object o)
  {
  }

  protected virtual object ReadObject() => (object) null;

  protected virtual void ReadFields()
  {
  }

  public void WriteBytes(byte[] bytes) => this.Stream.Write(bytes, 0, bytes.Length);

  public byte[] ReadBytes(int count)
  {
    byte[] numArray = new byte[count];
    this.ReadFully(numArray, count);
    return numArray;
  }

  protected void WriteGuid(Guid guid) => this.WriteBytes(guid.ToByteArray());

  /// <summary>
  /// Writes the GUID count as an Int32, followed by each 16-byte GUID. A type with no registered
  /// GUIDs throws NotSupportedException before anything is written, and the collection is cleared
  /// afterwards.
  /// </summary>
  protected void WriteTypeIds(System.Type type)
  {
    System.Collections.Generic.ICollection<Guid> ids = SerializationTypes.GetInheritedGuids(type);
    if (ids.Count == 0)
      throw new NotSupportedException("The supplied Type is not currently registered or supported.  Use SerializerHelper.Register to register a corresponding serializer");
    this.WriteInt32(ids.Count);
    foreach (Guid guid in ids)
      this.WriteGuid(guid);
    ids.Clear();
  }

  protected Guid ReadGuid() => new Guid(this.ReadBytes(16));

  /// <summary>
  /// Reads every GUID the writer emitted, even after a match, so the stream stays aligned. It
  /// returns the first GUID that maps to a known type, or null if none does.
  /// </summary>
  protected System.Type ReadType()
  {
    System.Type type = (System.Type) null;
    int num = this.ReadInt32();
    for (int index = 0; index < num; ++index)
    {
      Guid guid = this.ReadGuid();
      System.Type typeById = SerializationTypes.FindTypeByGuid(guid);
      if (typeById != (System.Type) null && type == (System.Type) null)
        type = typeById;
    }
    return type;
  }

  public void WriteUInt16(ushort num) => this.Stream.Write(BitConverter.GetBytes(num), 0, 2);

  /// <summary>
  /// Stops early if the stream ends, leaving the rest of the buffer zero, so a truncated stream
  /// yields zero-filled values instead of an exception.
  /// </summary>
  private void ReadFully(byte[] buffer, int count)
  {
    int offset = 0;
    while (offset < count)
    {
      int read = this.Stream.Read(buffer, offset, count - offset);
      if (read <= 0)
        break;
      offset += read;
    }
  }

  public ushort ReadUInt16()
  {
    byte[] buffer = new byte[2];
    this.ReadFully(buffer, buffer.Length);
    return BitConverter.ToUInt16(buffer, 0);
  }

  public void WriteUInt32(uint num) => this.Stream.Write(BitConverter.GetBytes(num), 0, 4);

  public void WriteInt32(int num) => this.Stream.Write(BitConverter.GetBytes(num), 0, 4);

  public uint ReadUInt32()
  {
    byte[] buffer = new byte[4];
    this.ReadFully(buffer, buffer.Length);
    return BitConverter.ToUInt32(buffer, 0);
  }

  public int ReadInt32()
  {
    byte[] buffer = new byte[4];
    this.ReadFully(buffer, buffer.Length);
    return BitConverter.ToInt32(buffer, 0);
  }

  public void WriteString(string str) => this.WriteString(str, Encoding.ASCII);

  public string ReadString()
  {
    ushort num = this.ReadUInt16();
    byte[] buffer = new byte[(int) num];
    this.ReadFully(buffer, (int) num);
    return Encoding.ASCII.GetString(buffer);
  }

  public void WriteString(string str, Encoding encoding)
  {
    byte[] bytes = encoding.GetBytes(str);
    // The prefix is the encoded byte count, not the character count, so the reader must use the
    // same encoding; the ASCII overloads pair with each other.
    this.WriteUInt16((ushort) bytes.Length);
    this.Stream.Write(bytes, 0, bytes.Length);
  }

  public string ReadString(Encoding encoding)
  {
    ushort num = this.ReadUInt16();
    byte[] bytes = new byte[(int) num];
    this.ReadFully(bytes, (int) num);
    return encoding.GetString(bytes);
  }

  private void WriteNamed(string name, object o)
  {
    SerializedType serializedType = SerializationTypes.GetSerializedType(o);
    this.Stream.WriteByte((byte) serializedType);
    byte[] bytes = Encoding.ASCII.GetBytes(name);
    this.Stream.Write(bytes, 0, bytes.Length);
    this.Stream.WriteByte((byte) 0);
  }

  protected SerializedType WriteSerializedType(System.Type type)
  {
    SerializedType serializedType = SerializationTypes.ToSerializedType(type);
    this.Stream.WriteByte((byte) serializedType);
    // The zero byte stands for an empty name, matching the layout ReadSerializedType expects after
    // the tag.
    this.Stream.WriteByte((byte) 0);
    return serializedType;
  }

  public SerializedType ReadSerializedType(out string name)
  {
    int num = this.Stream.ReadByte();
    if (num == -1)
      throw new SerializationException("Unable to read the data type");
    // The byte must map to a defined SerializedType value; otherwise the data is rejected as
    // corrupt.
    if (!Enum.IsDefined(typeof (SerializedType), (object) (SerializedType) (byte) num))
      throw new SerializationException("The data type is not known.  Perhaps the serialized objects have been corrupted");
    name = StreamSerializer.ReadName(this.Stream);
    return (SerializedType) (byte) num;
  }

  public SerializedType ReadSerializedTypeTag()
  {
    string name;
    return this.ReadSerializedType(out name);
  }

  private static string ReadName(Stream stream)
  {
    StringBuilder stringBuilder = new StringBuilder();
    int num = stream.ReadByte();
    while (num != 0 && num != -1)
    {
      // Each byte becomes one char, so names round-trip only as single-byte text. Reading stops at
      // the zero terminator or at the end of the stream.
      stringBuilder.Append(Convert.ToChar(num));
      num = stream.ReadByte();
    }
    return stringBuilder.ToString();
  }
}
