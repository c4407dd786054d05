namespace BrisaVo.Core.Serialization
{
    /// <summary>
    /// Keys and values of the property line written before each mask of a mask file. The texts are
    /// assumed; files written with them must keep reading back.
    /// </summary>
    internal static class MaskPropertyConstants
    {
        public const string Assigner = "=";
        public const string Name = "Name";
        public const string Version = "Version";
        public const string Version1 = "1";
        public const string Comment = "Comment";
        public const string Comment1 = "Drawn masks";
        public const string Width = "Width";
        public const string Height = "Height";
        public const string Creationdate = "Creationdate";
        public const string X = "X";
    }
}
