/*
 * Binds each core service interface to its implementation in the Ioc container, one binding per
 * call. Register takes no arguments and has to run before any of these interfaces is resolved
 * through Ioc.
 */
using BrisaVo.Core.Calibration;
using BrisaVo.Core.Calibration.Noise;
using BrisaVo.Core.Files;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.Tools;
using BrisaVo.Core.Tools.FootPrints;
using BrisaVo.Core.Formula;
using BrisaVo.SDK.Tools.Logs;

namespace BrisaVo.Core.Configs
{
    public static class IocCoreModule
    {
        public static void Register()
        {
            Ioc.Set<IThinOutTool, ThinOutTool>();
            Ioc.Set<ISessionRecorder, SessionRecorder>();
            Ioc.Set<IFormulaPack, FormulaPack>();
            Ioc.Set<IErrorDialog, Tools.ErrorDialog>();
            Ioc.Set<IFileManager, FileManager>();
            // Logging goes to FileLogger, which reads its file path from Config when it is
            // constructed.
            Ioc.Set<ILogger, FileLogger>();
            Ioc.Set<ISteadyFramesFinder, SteadyFramesFinder>();
            Ioc.Set<INoiseFixerFactory, NoiseFixerFactory>();
            Ioc.Set<IImageManager, ImageManager>();
            Ioc.Set<IFootPrintFinder, NoiseLevelFootPrintFinder>();
        }
    }
}
