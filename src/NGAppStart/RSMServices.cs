/*
 * Three independent static start-up checks: whether the driver folder exists, whether a process
 * named RSMService is running, and whether the current Windows user is in the Administrators role.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;

namespace NGAppStart
{
    public class RSMServices
    {
        public const string DRIVER_SERVICE_PROCESS = "RSMService";

        public static bool CheckDrivers()
        {
            ApplicationUpdate driverRoot = new ApplicationUpdate();
            // Only the driver-root prefix is set, so the path is built from that prefix with no
            // target name.
            driverRoot.TargetURIPrefix = ApplicationUpdate.URL_PREFIX_DRIVER_ROOT;
            return Directory.Exists(driverRoot.AbsoluteTargetPath);
        }

        public static bool CheckHealth()
        {
            // Matches on the process name alone, so any process with that name counts as healthy.
            return Process.GetProcessesByName(DRIVER_SERVICE_PROCESS).Length > 0;
        }

        public static bool IsAnAdministrator()
        {
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
