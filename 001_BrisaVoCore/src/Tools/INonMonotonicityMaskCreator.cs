/*
 * Runs mask creation against a session player and returns nothing.
 */
using BrisaVo.Core.SessionPlayers;

namespace BrisaVo.Core.Tools
{
    public interface INonMonotonicityMaskCreator
    {
        void Create(ISessionPlayer player);
    }
}
