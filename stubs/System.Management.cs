// Stand-in for the framework's System.Management (WMI), compiled into the program in its place when
// the build is not on Windows, where WMI does not exist. It holds only what WMITester calls: a query
// always answers, with no objects.
namespace System.Management
{
    public class ManagementObjectCollection
    {
    }

    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string queryString)
        {
        }

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection();
        }
    }
}
