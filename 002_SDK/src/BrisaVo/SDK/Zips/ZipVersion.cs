/*
 * Class with no members beyond a parameterless constructor.
 */
namespace BrisaVo.SDK.Zips
{
    internal class ZipVersion
    {
        public ZipVersion()
        {
        }
    }
}
