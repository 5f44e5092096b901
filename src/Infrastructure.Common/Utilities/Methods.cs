using Infrastructure.Common.Enums;
using Logging;
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Infrastructure.Common.Utilities
{
    public static class Methods
    {
        /// <summary>
        /// The local date and time now, used for every DateEffective, DateQueued and session time.
        /// </summary>
        public static DateTime GetCurrentDate()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// True when the machine has a network interface, other than loopback, that is up. Calls
        /// no outside address, so an offline terminal does not wait on a request.
        /// </summary>
        public static bool IsConnectedToInternet()
        {
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces().Any(pInterface =>
                    pInterface.OperationalStatus == OperationalStatus.Up &&
                    pInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(-1, LordaliaLogType.Exception, "Could not read the network interfaces", e);
                return false;
            }
        }
    }
}
