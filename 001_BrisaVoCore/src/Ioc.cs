using Unity;

namespace BrisaVo.Core
{
    /// <summary>
    /// Registrations of the program's services; Di resolves them from the same container.
    /// </summary>
    public static class Ioc
    {
        internal static readonly IUnityContainer Container = new UnityContainer();

        /// <summary>
        /// Each Di.Get of the interface gets a new instance of the implementation.
        /// </summary>
        public static void Set<TInterface, TImplementation>() where TImplementation : TInterface
        {
            Container.RegisterType<TInterface, TImplementation>();
        }
    }
}
