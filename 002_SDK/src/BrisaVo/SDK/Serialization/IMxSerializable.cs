namespace BrisaVo.SDK.Serialization
{
    /// <summary>
    /// An object that writes its state into a MxSerializationInfo. It is read back through a
    /// constructor that takes one MxSerializationInfo.
    /// </summary>
    public interface IMxSerializable
    {
        void GetObjectData(MxSerializationInfo info);
    }
}
