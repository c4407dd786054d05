/*
 * Thins out the given session in place and returns nothing.
 */
using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.Tools 
{
    public interface IThinOutTool 
    {
        void ThinOut(ISession session);
    }
}
