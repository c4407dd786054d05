using System.Collections.Generic;
using System.Linq;
using System.Net;
using BrisaVo.SDK.Exceptions;

namespace BrisaVo.SDK.Devices
{
    internal class IpAddressParser
    {
        public IpAddressParser()
        {
        }

        /// <summary>
        /// Any part that is not an IP address throws DeviceNotReadyException. This includes an
        /// empty line and the empty part left by a trailing '|'. A repeated address also throws.
        /// </summary>
        public List<IPAddress> Parse(string line)
        {
            var ipList = new List<IPAddress>();

            // Для имен типа "SERVER://192.168.10.150|192.168.146.150" 
            // убираем у первого ip префикс "SERVER://", получаем два отдельных ip;
            // для имен типа "192.168.146.150" (первый IP используется для данослужбы, 
            // второй для управляющего подключающение с режиме "две сети")
            // получаем список из двух отдельных IP.
            var ipStringList = line.Replace("SERVER://", string.Empty).Split('|');
            
            foreach (var ipString in ipStringList)
            {
                if (IPAddress.TryParse(ipString, out var ipAddress))
                {
                    // Compares with Equals so that equal addresses are caught even when they are
                    // separate IPAddress objects.
                    if (ipList.Any(i => Equals(i, ipAddress)))
                        throw new DeviceNotReadyException(string.Format(Strings.SameIpAddressElementFoundInLine, ipAddress));

                    ipList.Add(ipAddress);
                }
                else
                {
                    throw new DeviceNotReadyException(string.Format(Strings.IpAddressLineParsingError, ipString));
                }
            }

            return ipList;
        }
    }
}
