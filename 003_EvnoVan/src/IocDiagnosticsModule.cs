/*
 * Registers the core IoC module and nothing else.
 */
using BrisaVo.Core.Configs;

namespace EvnoVan
{
    public class IocDiagnosticsModule
    {
        public static void Register()
        {
            IocCoreModule.Register();
        }
    }
}
