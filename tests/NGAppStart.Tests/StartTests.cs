/*
 * End-to-end tests start the program under mono and send it manifest paths through MessagePasser.
 * Further tests check messaging, the ready flag, the start checks and the vendor branding in
 * process. Each process test starts the driver first. The restart test then stops it, so the
 * checks after the restart fail and show an error box, which the test dismisses with keystrokes
 * sent through xdotool.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace NGAppStart.Tests
{
    public class StartTests
    {
        [Fact]
        public void RunningProgramAppliesManifestSentFromAnotherProcess()
        {
            Stubs.StartDriver();
            string manifest = UpdateTests.MakeManifest(out string target);
            Process program = Stubs.StartProgram();
            try
            {
                // The program, registered under the opposite name pair, receives the path and
                // writes "new" over the target.
                NGUtility.MessagePasser.SendMessage(manifest);

                Assert.True(Stubs.WaitFor(() => File.ReadAllText(target) == "new"));
                // The process started by the test is still alive after applying the manifest.
                Assert.False(program.HasExited);
            }
            finally
            {
                program.Kill();
            }
        }

        [Fact]
        public void ProgramEndsWhenACheckFailsAfterARestart()
        {
            Stubs.StartDriver();
            string manifest = UpdateTests.MakeManifest(out string target);
            Process program = Stubs.StartProgram();
            try
            {
                // With the driver gone, the checks run after the restart fail.
                Stubs.StopDriver();

                NGUtility.MessagePasser.SendMessage(manifest);

                // The driver error box after the restart, answered with Enter
                bool Xdotool(string arguments)
                {
                    Process xdotool = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false });
                    xdotool.WaitForExit();
                    // An exit code of 0 means the search found a window or the key was sent.
                    return xdotool.ExitCode == 0;
                }
                Assert.True(Stubs.WaitFor(() => Xdotool("search --name \"Launch Error\"")));
                // %1 is the first window the search found; Return confirms the box, after which
                // the program must exit.
                Assert.True(Xdotool("search --name \"Launch Error\" key --window %1 Return"));
                Assert.True(program.WaitForExit(10000));
            }
            finally
            {
                if (!program.HasExited)
                {
                    program.Kill();
                }
                // Restarted so that later tests find the driver running.
                Stubs.StartDriver();
            }
        }

        [Fact]
        public void MessageReachesOnlyTheWindowWithTheTargetCaption()
        {
            string received = null;
            NGUtility.MessagePasser.NewWinMessageEventHandler handler = (sender, message) => received = (string)message;
            NGUtility.MessagePasser.NewWinMessage += handler;
            try
            {
                // No window has the target caption, so TargetIsAlive is false and "lost" never
                // reaches the handler.
                NGUtility.MessagePasser.Initialize("test-window", "no-such-window");
                Assert.False(NGUtility.MessagePasser.TargetIsAlive);
                NGUtility.MessagePasser.SendMessage("lost");

                NGUtility.MessagePasser.Initialize("test-window", "test-window");
                Assert.True(NGUtility.MessagePasser.TargetIsAlive);
                NGUtility.MessagePasser.SendMessage("found");
                // Messages arrive through the window message loop, so DoEvents pumps it while
                // waiting.
                Stubs.WaitFor(() => { Application.DoEvents(); return received != null; });

                Assert.Equal("found", received);
                Assert.True(NGUtility.MessagePasser.GetCurrentDPIPerCent > 0);
            }
            finally
            {
                NGUtility.MessagePasser.NewWinMessage -= handler;
            }
        }

        [Fact]
        public void AppReadyOnceTheRunningInstanceSaysSo()
        {
            // Passing true only asks whether the flag is set; passing false sets it, so the second
            // ask answers true.
            Assert.False(Program.AppReady(true));
            Program.AppReady(false);
            Assert.True(Program.AppReady(true));
        }

        [Fact]
        public void StartChecksAndBranding()
        {
            Stubs.StartDriver();
            Assert.True(DotNetFramework.CheckHealth());
            Assert.True(RSMServices.CheckDrivers());
            Assert.True(WMITester.CheckWMIAvailability());
            Stubs.StopDriver();
            Stubs.StartDriver();

            // These values come from the VendorInfo.xml and images shipped beside the test build.
            Assert.False(NGVendor.VendorInfo.IsOEM);
            Assert.Contains("Copyright", NGVendor.VendorInfo.GetText("copyright"));
            Assert.Equal("true", NGVendor.VendorInfo.GetText("support-rsm"));
            Assert.NotNull(NGVendor.VendorInfo.GetImageLegacy("UtilityLogo"));
            Assert.Equal("", NGVendor.VendorInfo.GetText("no-such-key"));
            Assert.Null(NGVendor.VendorInfo.GetImageLegacy("NoSuchImage"));
        }
    }
}
