using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.Tools;
using BrisaVo.Core.Formula;

namespace BrisaVo.Core.Configs
{
    public static class IocCoreModule
    {
        public static void Register()
        {
            // Each call maps an interface to the concrete type resolved for it.
            Ioc.Set<IThinOutTool, ThinOutTool>();
            Ioc.Set<ISessionRecorder, SessionRecorder>();
            Ioc.Set<IFormulaPack, FormulaPack>();
        }
    }
}
