/*
 * Creates a new session for a device: the store factory builds a store, masks are copied into the
 * store's processed data, or its raw data when there is none, and the session is then built around
 * the store. The second overload starts a fresh session from an existing one's device and masks.
 */
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;
using BrisaVo.Core.Masks;

namespace BrisaVo.Core.Sessions
{
    public class SessionFactory
    {
        private readonly SessionStoreFactory _sessionStoreFactory;
        private readonly SessionMaskCopier _sessionMaskCopier;

        public SessionFactory(SessionStoreFactory sessionStoreFactory, SessionMaskCopier maskCopier)
        {
            _sessionStoreFactory = sessionStoreFactory;
            _sessionMaskCopier = maskCopier;
        }

        public ISession Create(IEldedexDevice device, IDeviceInfo deviceInfo, string name, DrawnMaskCollection masks)
        {
            var sessionStore = _sessionStoreFactory.Create(device);
            // Masks are copied before the session is built, so FormulaPack.Init already sees them.
            _sessionMaskCopier.Copy(masks, sessionStore.Data ?? sessionStore.DataRaw);
            var session = new Session(device, sessionStore, name);
            return session;
        }

        public ISession Create(ISession session)
        {
            // An empty name is passed on; only null becomes the default name, so the new session
            // is left unnamed.
            return Create(session.Device, session.Device.GetDeviceInfo(), "", session.Masks);
        }
    }
}
