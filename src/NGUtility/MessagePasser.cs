/*
 * Passes strings between processes with WM_COPYDATA, finding the receiving window by its caption.
 * Initialize creates an invisible native window with a given caption to receive messages and
 * stores the caption of the window to send to. The static members all forward to one shared
 * instance. Received bytes are decoded as UTF-8 and raised through the static NewWinMessage event.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace NGUtility
{
    class MessagePasser
    {
        static MessagePasser singleton = new MessagePasser();

        private string targetWindowCaption;
        private NativeWindow sourceWindow;

        public class NativeMethods
        {
            [DllImport("user32.dll", SetLastError = false)]
            public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

            [StructLayout(LayoutKind.Sequential)]
            public struct COPYDATASTRUCT
            {
                public int dwData;
                public int cbData;
                public IntPtr lpData;
            }

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam,
            IntPtr lParam);

            public const uint WM_COPYDATA = 0x004A;

            public enum ChangeWindowMessageFilterFlags : uint{
                Add = 1,
                Remove = 2
            };

            [DllImport("user32", SetLastError=true)]
            public static extern bool ChangeWindowMessageFilter(uint msg, ChangeWindowMessageFilterFlags flags);
        }


        public delegate void NewWinMessageEventHandler(object sender, object message);
        public static event NewWinMessageEventHandler NewWinMessage;

        /// <summary>
        /// The message must be a string, because SendMessageToWindow casts it. Whether a target
        /// window was found is not passed back to the caller.
        /// </summary>
        public static void SendMessage(object msg)
        {
            singleton.SendMessageToWindow(msg);
        }

        public static bool TargetIsAlive
        {
            get
            {
                return singleton.isTargetAlive();
            }
        }

        public static int GetCurrentDPIPerCent
        {
            get
            {
                Form form = new Form();
                form.AutoScaleMode = AutoScaleMode.Font;

                System.Drawing.Graphics gfx = form.CreateGraphics();
                int dpi = (int)gfx.DpiX;
                // Scales relative to the 96 DPI baseline with integer division, so 96 gives 100,
                // 120 gives 125 and 144 gives 150.
                int percentFactor = dpi * 100 / 96;
                gfx.Dispose();
                form.Dispose();
                return percentFactor;
            }
        }


        public static void Initialize(string SourceWindowCaption, string TargetWindowCaption)
        {
            singleton.sourceWindow = new MsgWindow(SourceWindowCaption);
            singleton.targetWindowCaption = TargetWindowCaption;
        }

        private void OnNewMessage(object message)
        {
            if (NewWinMessage != null)
            {
                // Handlers run on the thread that owns the receiving window, which is the thread
                // that called Initialize, with the shared instance as sender.
                NewWinMessage(this, message);
            }
        }

        private bool isTargetAlive()
        {
            IntPtr hTargetWnd = NativeMethods.FindWindow(null, this.targetWindowCaption);
            return hTargetWnd != IntPtr.Zero;
        }

        private bool SendMessageToWindow(object message)
        {
            IntPtr hTargetWnd = NativeMethods.FindWindow(null, this.targetWindowCaption);
            if (hTargetWnd != IntPtr.Zero)
            {
                byte[] bytes = Encoding.UTF8.GetBytes((string)message);
                int len = bytes.Length;
                // One block holds the COPYDATASTRUCT followed by the payload. Each field gets an
                // IntPtr-sized slot, matching the native offsets 0, IntPtr.Size and twice
                // IntPtr.Size on both 32-bit and 64-bit. For "abc" on 64-bit, the block is 24 + 3
                // = 27 bytes.
                IntPtr cds = Marshal.AllocHGlobal(IntPtr.Size * 3 + len); // you will have to free this by calling Marshal.FreeHGlobal
                Marshal.WriteIntPtr(cds, 0, IntPtr.Zero);
                Marshal.WriteIntPtr(cds, IntPtr.Size, (IntPtr)len);
                IntPtr lp = new IntPtr(cds.ToInt64() + IntPtr.Size * 3);
                Marshal.WriteIntPtr(cds, IntPtr.Size * 2, lp);
                Marshal.Copy(bytes, 0, lp, len);
                // SendMessage returns only after the receiver has handled the message, so the
                // block can be freed right after.
                NativeMethods.SendMessage(hTargetWnd, NativeMethods.WM_COPYDATA, IntPtr.Zero, cds);
                Marshal.FreeHGlobal(cds);

                return true;
            }
            return false;
        }

        class MsgWindow : NativeWindow
        {
            public MsgWindow(string MsgWindowCaption)
            {
                // On major version 6 and later, WM_COPYDATA is added to the message filter so the
                // window can still receive it from processes of lower integrity.
                if (Environment.OSVersion.Version.Major > 5)
                    NativeMethods.ChangeWindowMessageFilter(NativeMethods.WM_COPYDATA,
                        NativeMethods.ChangeWindowMessageFilterFlags.Add);
                
                CreateParams createParams = new CreateParams();
                createParams.Caption = MsgWindowCaption;
                CreateHandle(createParams);
            }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == NativeMethods.WM_COPYDATA && m.LParam != IntPtr.Zero)
                {
                    // cbData is read as 32 bits at offset IntPtr.Size, and lpData is read at twice
                    // IntPtr.Size, matching the sender's layout.
                    int size = Marshal.ReadInt32(m.LParam, IntPtr.Size);
                    IntPtr lp = Marshal.ReadIntPtr(m.LParam, IntPtr.Size * 2);
                    // A negative size, or a null pointer with a non-zero size, is ignored. A size
                    // of 0 raises the event with an empty string.
                    if (size >= 0 && (size == 0 || lp != IntPtr.Zero))
                    {
                        byte[] bytes = new byte[size];
                        if (size > 0)
                            Marshal.Copy(lp, bytes, 0, bytes.Length);

                        String strMessage = Encoding.UTF8.GetString(bytes);
                        singleton.OnNewMessage(strMessage);
                    }
                }
                // Every message, whether handled or not, is passed on to default processing.
                base.WndProc(ref m);
            }
        }
    }
}
