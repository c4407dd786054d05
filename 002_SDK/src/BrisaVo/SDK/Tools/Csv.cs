/*
 * Holds the comma that CsvParser uses as its default separator.
 */
namespace BrisaVo.SDK.Tools
{
    public class Csv
    {
        public const string DELIMITER = @",";
    }
}
