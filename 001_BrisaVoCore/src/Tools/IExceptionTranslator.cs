using System;

namespace BrisaVo.Core.Tools
{
    /// <summary>
    /// Turns an exception into the text shown to the user; null when there is nothing to show.
    /// </summary>
    public interface IExceptionTranslator
    {
        string Translate(Exception e);
    }
}
