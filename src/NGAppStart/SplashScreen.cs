/*
 * Runs the start-up update and then waits for manifests from other processes. When the form is
 * shown, it first applies the manifest given as its argument. If any file was replaced, it sets
 * RestartApplication and closes. Otherwise it registers with MessagePasser, subscribes to its
 * static event and calls Program.AppReady(false). Each later message either brings the window
 * forward or is applied as a manifest in the same way. ApplyManifest downloads, with WebClient,
 * every entry whose target file is missing or whose MD5 hex differs from the entry's checksum.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace NGAppStart
{
    public partial class SplashScreen : Form
    {
        public string ParameterArg { get; set; }
        public bool RestartApplication { get; set; }

        public SplashScreen()
        {
            InitializeComponent();
        }

        private void SplashScreen_Shown(object sender, EventArgs e)
        {
            // If the argument fails to load, or every target already matches, start-up goes on to
            // wait for messages.
            if (ApplyManifest(ParameterArg))
            {
                RestartApplication = true;
                Close();
                return;
            }

            // Become the running instance that later starts forward their argument to
            NGUtility.MessagePasser.Initialize("dc306bb3-7f73-4a5b-8e7e-839289a3ba81", "f2fefea8-9023-44d7-851a-0f53d494120c");
            NGUtility.MessagePasser.NewWinMessage += MessagePasser_NewWinMessage;
            Program.AppReady(false);
        }

        private void MessagePasser_NewWinMessage(object sender, object message)
        {
            // A message equal to the string form of the hash code of "No File" only activates this
            // window; any other message is treated as a manifest path.
            if ((string)message == "No File".GetHashCode().ToString())
            {
                Activate();
            }
            else if (ApplyManifest((string)message))
            {
                RestartApplication = true;
                Close();
            }
        }

        private void SplashScreen_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Detaching here stops the static event from keeping the closed form alive and calling
            // into it.
            NGUtility.MessagePasser.NewWinMessage -= MessagePasser_NewWinMessage;
        }

        // Brings every file of the manifest whose target is missing or differs; true when any was replaced
        internal bool ApplyManifest(string manifestPath)
        {
            NGAppUpdateManifest manifest = new NGAppUpdateManifest();
            if (!manifest.LoadManifest(manifestPath))
            {
                return false;
            }

            bool replaced = false;
            foreach (ApplicationUpdate fileUpdate in manifest.FileUpdates)
            {
                FileInfo target = new FileInfo(fileUpdate.AbsoluteTargetPath);
                // Case is ignored, so a checksum written in upper-case hex still matches the
                // computed hash.
                if (target.Exists && string.Equals(HashComputer.GetFileMD5HashHEX(target), fileUpdate.CheckSum,
                    StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Missing folders of the target are created first, because DownloadFile does not
                // create them.
                Directory.CreateDirectory(target.DirectoryName);
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(fileUpdate.AbsoluteSourcePath, target.FullName);
                }
                // One replaced file is enough to make the result true; a download failure throws
                // out of the method instead.
                replaced = true;
            }
            return replaced;
        }
    }
}
