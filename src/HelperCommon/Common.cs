using System;

namespace HelperCommon
{
    public static class Common
    {
        public static DateTime GetNetworkTime()
        {
            // No time server is reachable here, so this is the local machine time.
            return DateTime.Now;
        }
    }
}
