/*
 * Helpers that start and stop the driver, start the program under mono, and poll for a condition.
 * StartDriver walks up from the test folder to find stubs/driver.sh, runs it, and waits until a
 * process with the driver name appears. StartProgram registers this process under the opposite
 * name pair, so that it can message the program.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

// The tests start the program and the driver stand-in, which are one per machine
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NGAppStart.Tests
{
    static class Stubs
    {
        public static void StartDriver()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "stubs", "driver.sh")))
            {
                // Trimming the trailing slash makes GetDirectoryName return the parent instead of
                // the same folder.
                folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            }
            Process.Start("sh", "\"" + Path.Combine(folder, "stubs", "driver.sh") + "\"").WaitForExit();
            Assert.True(WaitFor(RSMServices.CheckHealth));
        }

        // The program as a user starts it, once it is the running instance that takes messages
        public static Process StartProgram()
        {
            Process program = Process.Start(new ProcessStartInfo("mono", "NGAppStart.exe")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false
            });
            // The names are swapped relative to SplashScreen, so this process targets the
            // program's window.
            NGUtility.MessagePasser.Initialize("f2fefea8-9023-44d7-851a-0f53d494120c", "dc306bb3-7f73-4a5b-8e7e-839289a3ba81");
            Assert.True(WaitFor(() => NGUtility.MessagePasser.TargetIsAlive));
            return program;
        }

        public static void StopDriver()
        {
            foreach (Process driver in Process.GetProcessesByName(RSMServices.DRIVER_SERVICE_PROCESS))
            {
                driver.Kill();
                driver.WaitForExit();
            }
            // Waits until the process list no longer shows any driver, because a killed process
            // can still be listed briefly.
            Assert.True(WaitFor(() => !RSMServices.CheckHealth()));
        }

        public static bool WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times with 100 ms sleeps, about ten seconds, then checks once more
            // and returns that answer.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            return condition();
        }
    }
}
