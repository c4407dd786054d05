using System;
using BrisaVo.Core.Apps;

namespace BrisaVo.Core.Acts
{
    /// <summary>
    /// Asks the host to start a presenter (a form) of the given type.
    /// </summary>
    public class ShowFormCommand : Command
    {
        public ShowFormCommand(Type presenterType, IPresenterArgs args)
            : base(SHOW_FORM)
        {
            PresenterType = presenterType;
            Args = args;
        }

        public Type PresenterType { get; }

        public IPresenterArgs Args { get; }
    }
}
