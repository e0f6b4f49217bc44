/*
 * Starts the application as a single instance. The first process, detected with a named mutex,
 * runs a chain of environment checks and then shows a splash form in a loop, running it again
 * whenever the form reports that a restart is wanted. Any later process waits until the readiness
 * mutex exists, forwards its first command-line argument to the running instance through
 * MessagePasser, and exits. The second identifier string names both the readiness mutex and the
 * caption of the window that receives the message.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace NGAppStart
{
    static class Program
    {
        static object thisLock = new object();
        /// <summary>
        /// Held in a static field so the mutex handle, and with it the first-instance name, stays
        /// alive for the life of the process.
        /// </summary>
        static Mutex mutexFirstInstance;
        static Mutex mutexAppReady;
        static object mutexLoc = new object();
        static object appLock = new object();

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (IsFirstInstance())
            {
                lock(appLock)
                {
                    bool restartApp = false;

                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);


                    do
                    {
                        // Cleared at the start of each pass so that only a splash form reporting
                        // RestartApplication repeats the loop; a fresh form is built each time.
                        restartApp = false;
                        SplashScreen frmSplash = new SplashScreen();
                        frmSplash.AutoScaleMode = AutoScaleMode.None;

                        if (args.Length >= 1)
                            frmSplash.ParameterArg = args[0];

                        if(NGVendor.VendorInfo.IsOEM)
                        {
                            frmSplash.BackgroundImage = NGVendor.VendorInfo.GetImageLegacy("SplashBackground");
                            frmSplash.Refresh();
                        }
                        else
                        {
                            frmSplash.txtCopyright.Text = " " + NGVendor.VendorInfo.GetText("copyright");
                            frmSplash.picSplashFooter.Image = NGVendor.VendorInfo.GetImageLegacy("CompanySplashFooter");
                            frmSplash.picSplashFooter.Refresh();
                            frmSplash.picSplashUtilityLogo.Image = NGVendor.VendorInfo.GetImageLegacy("UtilityLogo");
                            frmSplash.picSplashUtilityLogo.Refresh();
                        }
                        
                        // The environment checks run for non-OEM builds and for OEM builds whose
                        // vendor text support-rsm is "true". Other OEM builds go straight to the
                        // splash form.
                        if(!NGVendor.VendorInfo.IsOEM || NGVendor.VendorInfo.GetText("support-rsm") == "true")
                        {
                            // The checks run in a fixed order, and the first failure shows its
                            // message and calls Application.Exit. restartApp then stays false, so
                            // the loop ends and Main returns without running the form.
                            if (!DotNetFramework.CheckHealth())
                            {
                                MessageBox.Show("The installation process failed to properly load Microsoft .NET Framework.\n" + 
                                    "To fix this problem, please install Microsoft .NET Framework 3.5 Service pack 1 on your computer.\n" +
                                    "Then re-launch 123Scan2.", "Critical .NET Framework Missing", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

                                Application.Exit();
                            }
                            else if (!RSMServices.CheckDrivers())
                            {
                                MessageBox.Show("Unable to find required Scanner Drivers, 123Scan2 cannot be launched. Please reinstall 123Scan2 to fix the issue", "Driver Not Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                Application.Exit();

                            }
                            else if (!RSMServices.CheckHealth())
                            {
                                // Only the wording differs here: non-administrators are told to
                                // relaunch with administrator rights.
                                if (!RSMServices.IsAnAdministrator())
                                {
                                    MessageBox.Show("The Scanner Drivers are not launched properly.\n" +
                                                    "Please re-launch 123Scan2 as an Administrator to fix the problem.",
                                                    "123Scan2 Launch Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                }
                                else
                                {
                                    MessageBox.Show("The Scanner Drivers are not launched properly.\n" +
                                                    "Please re-launch 123Scan2 to fix the problem.",
                                                    "123Scan2 Launch Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                }
                                Application.Exit();
                            }
                            else if (!WMITester.CheckWMIAvailability())
                            {

                                if (!RSMServices.IsAnAdministrator())
                                {
                                    MessageBox.Show("The Scanner Service Provider was not installed properly.\n" +
                                                    "Please re-launch 123Scan2 as an Administrator to fix the problem.",
                                                    "123Scan2 Launch Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                }
                                else
                                {
                                    MessageBox.Show("The Scanner Service Provider was not installed properly.\n" +
                                                    "Please restart and try again.\n" +
                                                    "If the problem persist please reinstall",
                                                    "123Scan2 Launch Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                                }

                                Application.Exit();
                            }
                            else
                            {
                                Application.Run(frmSplash);
                                // Read after Run returns, by which time the form has closed.
                                restartApp = frmSplash.RestartApplication;
                                frmSplash = null;
                            }
                        }
                        else
                        {
                             Application.Run(frmSplash);
                             restartApp = frmSplash.RestartApplication;
                             frmSplash = null;
                        }
                    } while (restartApp);
                }
            }
            else
            {
                // Index 0 of GetCommandLineArgs is the executable path, so index 1 is the same
                // first argument that args[0] holds.
                String[] commandLineArgs = Environment.GetCommandLineArgs();
                Random randomNumber = new Random();
                int count = 0;
                while (!AppReady(true))
                {
                    // Each probe waits 500 to 990 ms in 10 ms steps. After 21 failed probes, about
                    // 10.5 to 20.8 seconds in total, the process gives up silently.
                    Thread.Sleep(randomNumber.Next(50) * 10 + 500);
                    count++;
                    if (count > 20)
                        return;
                }

                // Opens this process's own message window, captioned with the first identifier,
                // and targets the window captioned with the second.
                NGUtility.MessagePasser.Initialize("f2fefea8-9023-44d7-851a-0f53d494120c", "dc306bb3-7f73-4a5b-8e7e-839289a3ba81");
                if (commandLineArgs.Length >= 2)
                {
                    NGUtility.MessagePasser.SendMessage(commandLineArgs[1]);
                    return;
                }
                // Without an argument, the decimal text of the hash code of "No File" is sent as a
                // marker.
                NGUtility.MessagePasser.SendMessage("No File".GetHashCode().ToString());
            }
        }

        private static bool IsFirstInstance()
        {
            bool isFirst;
            lock (appLock)
                mutexFirstInstance = new Mutex(false, "f2fefea8-9023-44d7-851a-0f53d494120c", out isFirst);
            return isFirst;
        }

        public static bool AppReady(bool Check)
        {
            bool isFirst;
            lock (thisLock)
            {
                // isFirst is true when no process had the readiness mutex open, meaning nothing
                // has marked the application ready.
                mutexAppReady = new Mutex(false, "dc306bb3-7f73-4a5b-8e7e-839289a3ba81", out isFirst);
                if (isFirst)
                {
                    // A probe closes the mutex it just created, so the probe itself does not make
                    // the name exist for later probes. A call with Check false keeps the handle
                    // and so marks readiness.
                    if (Check)
                        mutexAppReady.Close();
                }
            }
            return !isFirst;
        }
    }
}
