/*
 * Probes WMI by building and running one query for the operating-system object; any exception on
 * the way means WMI is unavailable.
 */
using System;
using System.Management;

namespace NGAppStart
{
    public class WMITester
    {
        public static bool CheckWMIAvailability()
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
                searcher.Get();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
