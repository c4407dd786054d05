using Unity;

namespace BrisaVo.Core
{
    /// <summary>
    /// Service locator over the Ioc registrations; a class type that was not registered is built
    /// with its dependencies resolved.
    /// </summary>
    public static class Di
    {
        public static T Get<T>()
        {
            return Ioc.Container.Resolve<T>();
        }
    }
}
