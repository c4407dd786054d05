/*
 * Check is static and throws an EldedexException with a user message when the devices folder named
 * in EldedexConfig does not exist.
 */
namespace BrisaVo.Core.Configs
{
    using SDK.Exceptions;
    using System.IO;

    public class ConfigChecker
    {
        public ConfigChecker()
        {
        }

        public static void Check()
        {
            var doesNotExist = !Directory.Exists(EldedexConfig.Folder.Devices);
            if (doesNotExist)
            {
                throw new EldedexException(new UserMessage(@"Отсутствует папка для игнорирования перекалибровки: " + EldedexConfig.Folder.Devices + @". Установите программу заново."));
            }
        }
    }
}
