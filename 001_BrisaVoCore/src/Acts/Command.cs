using System;
using BrisaVo.Core.Apps;
using BrisaVo.Core.Forms.SessionPropertyGrid;

namespace BrisaVo.Core.Acts
{
    /// <summary>
    /// Act that asks a receiver to do something, as opposed to an Act that reports what happened.
    /// The codes below are matched against IAct.Code; commands with data derive from this class.
    /// </summary>
    public class Command : IAct
    {
        public static readonly string TOGGLE_PAINTER = "TOGGLE_PAINTER";

        public static readonly string HIDE_PAINTER = "HIDE_PAINTER";

        public static readonly string TOGGLE_MASK_MANAGER = "TOGGLE_MASK_MANAGER";

        public static readonly string TOGGLE_COLOR_KEY = "TOGGLE_COLOR_KEY";

        public static readonly string START_REPLAY = "START_REPLAY";

        public static readonly string STOP_PLAYER = "STOP_PLAYER";

        public static readonly string MXD_LIST_CHANGED = "MXD_LIST_CHANGED";

        public static readonly string SHOW_FORM = "SHOW_FORM";

        public static readonly string SHOW_SESSION_PROPERTY_GRID = "SHOW_SESSION_PROPERTY_GRID";

        public static readonly string SAVE_SETTINGS_TO_CURRENT_DEVICE = "SAVE_SETTINGS_TO_CURRENT_DEVICE";

        public static readonly string UPDATE_SETTINGS_PACK = "UPDATE_SETTINGS_PACK";

        public Command(string code)
        {
            Code = code;
        }

        public string Code { get; }

        /// <summary>
        /// Asks the host to start the presenter of the given type with these arguments.
        /// </summary>
        public static IAct ShowForm(Type presenterType, IPresenterArgs args)
        {
            return new ShowFormCommand(presenterType, args);
        }

        public static IAct ShowSessionPropertyGrid(SessionPropertyGridArgs args)
        {
            return new ShowSessionPropertyGridCommand(args);
        }

        public override string ToString()
        {
            return GetType().Name + ": " + Code;
        }
    }
}
