/*
 * Holds an empty placeholder class in the BrisaVo.SDK namespace and nothing else.
 */
namespace BrisaVo.SDK
{
    class NamespaceDoc
    {
    }
}
