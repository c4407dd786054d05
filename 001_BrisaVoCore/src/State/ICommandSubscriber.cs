using System;

namespace BrisaVo.Core.State
{
    /// <summary>
    /// Lets a view react to acts of one code without writing a middleware.
    /// </summary>
    public interface ICommandSubscriber
    {
        void SubscribeCommand(string act, Action<IAct> action);
    }
}
