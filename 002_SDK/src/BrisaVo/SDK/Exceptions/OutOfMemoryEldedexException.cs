namespace BrisaVo.SDK.Exceptions
{
    /// <summary>
    /// A EldedexException with code E1000, not a System.OutOfMemoryException.
    /// </summary>
    public class OutOfMemoryEldedexException : EldedexException
    {
        public OutOfMemoryEldedexException(string message) : base(message)
        {
        }
    }
}
