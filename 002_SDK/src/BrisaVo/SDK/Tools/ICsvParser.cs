/*
 * Public contract that splits one CSV text line into its field strings.
 */
namespace BrisaVo.SDK.Tools
{
    public interface ICsvParser
    {
        string[] Parse(string line);
    }
}
