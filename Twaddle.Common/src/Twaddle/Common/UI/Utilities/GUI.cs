using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Twaddle.Common.UI.Utilities
{
    public static partial class GUI
    {
        /// <summary>
        /// <para>Returns the current active window.</para>
        /// </summary>
        [DllImport("coredll.dll")]
        private static extern IntPtr GetActiveWindow();

        #region Application
        // Hides/Shows the taskBar and SIP Button
        // uFFlags: 
        //      1 (SHFS_SHOWTASKBAR)
        //      2 (SHFS_HIDETASKBAR)
        //      4 (SHFS_SHOWSIPBUTTON)
        //      8 (SHFS_HIDESIPBUTTON)
        //      16 (SHFS_SHOWSTARTICON)
        //      32 (SHFS_HIDESTARTICON).

        private const uint SHFS_SHOWTASKBAR = 0x1;
        /// <summary>
        /// These are bit flags and can be combined with OR, for example HIDETASKBAR | HIDESIPBUTTON
        /// gives 0xA.
        /// </summary>
        private const uint SHFS_HIDETASKBAR = 0x2;
        private const uint SHFS_SHOWSIPBUTTON = 0x4;
        private const uint SHFS_HIDESIPBUTTON = 0x8;
        private const uint SHFS_SHOWSTARTICON = 0x10;
        private const uint SHFS_HIDESTARTICON = 0x20;

        [DllImport("AYGShell.dll")]
        private static extern int SHFullScreen(IntPtr hwndRequester, uint dwState);

        // Specifies the current state of the soft keyboard that is associated with the (first 
        // parameter) window.
        // The SIP_FORCEDOWN flag is similar to the SIP_DOWN flag, except that the SIP will not 
        // reappear if a window is subsequently created, even if the newly instantiated 
        // window has the WS_EX_AUTOSIP extended style apply.
        private const byte SIP_UP = 0;
        private const byte SIP_DOWN = 1;
        private const byte SIP_FORCEDOWN = 2;

        [DllImport("aygshell.dll")]
        private static extern int SHSipPreference(IntPtr hWnd, int spState);
        #endregion

        /// <summary>
        /// Reads the vertical scroll bar width from the registry and falls back to 13 pixels when
        /// the GWE key is missing.
        /// </summary>
        public static int GetScrollBarWidth()
        {
            const int defaultWidth = 13;
            // From http://msdn2.microsoft.com/en-us/library/aa921636.aspx
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.
                OpenSubKey("SYSTEM\\GWE");
            if (key != null)
            {
                // The cast assumes cxVScr exists and holds an integer; a missing value makes the
                // cast throw.
                return (int)key.GetValue("cxVScr");
            }
            return defaultWidth;
        }

        public static bool IsCurrentFormActive(Form form)
        {
            // Compares with the window that is active for this thread, which is not necessarily
            // the system foreground window.
            return GetActiveWindow() == form.Handle;
        }

        #region Active
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern IntPtr GetForegroundWindow();
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern uint GetWindowThreadProcessId(IntPtr hwnd, out uint lpdwProcessId);
        /// <summary>
        /// Determines whether or not the current application is active 
        /// (that is, has a displayed window that is currently the target of 
        /// keyboard or mouse input).
        /// </summary>
        public static bool IsApplicationActive()
        {
            // Compares the owning process of the foreground window with fPID to decide whether
            // this application has input focus.
            IntPtr hwnd = GetForegroundWindow();
            UInt32 pid = 0;
            GetWindowThreadProcessId(hwnd, out pid);
            return pid == fPID;
        }
        #endregion

        [DllImport("coredll.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Brings the corresponding window to the foreground or makes it the active window.
        /// </summary>
        public static void MakeWindowActive(Form form)
        {
            SetForegroundWindow(form.Handle);
        }

        /// <summary>
        /// Brings the corresponding window to the foreground or makes it the active window.
        /// </summary>
        public static void MakeWindowActive(IntPtr handle)
        {
            SetForegroundWindow(handle);
        }

        /// <summary>
        /// Hides the SIP button on the specified form.
        /// </summary>
        public static bool HideSIPButton(Form form)
        {
            // Invoking back onto the form's thread is needed because the capture and shell calls
            // below must run on the UI thread.
            if (form.InvokeRequired)
            {
                form.Invoke(new Twaddle.Interface.AnonymousDelegate(delegate()
                {
                    Twaddle.Common.UI.Utilities.GUI.HideSIPButton(form);
                }));
            }
            else
            {
                // Capture is turned on briefly and restored afterwards so the form's previous
                // capture state is preserved.
                bool oldCapture = form.Capture;
                form.Capture = true;
                SetForegroundWindow(form.Handle);
                // FORCEDOWN keeps the keyboard from reappearing when later windows are created,
                // unlike DOWN.
                SHSipPreference(form.Handle, SIP_FORCEDOWN);
                SHFullScreen(form.Handle, SHFS_HIDESIPBUTTON);
                form.Capture = oldCapture;
            }
            // Always returns true; the results of the shell calls are not checked.
            return true;
        }
    }
}
