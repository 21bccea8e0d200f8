using System;
using System.Runtime.InteropServices;
using OpenNETCF.Win32;

namespace Twaddle.Plugin.Basic.UserNotificationEventResponder.ImprovedNotification
{
    // - NMSHN structure for holding notification data
    [StructLayout(LayoutKind.Sequential)]
    internal struct NMSHN
    {
        public IntPtr hwndFrom;
        public int idFrom;
        /// <summary>
        /// Holds one of the SHNN values for this notification.
        /// </summary>
        public SHNN code;
        public int lParam;
        public int dwReturn;
        /// <summary>
        /// Two ints that stand in for a native union; what they mean depends on code.
        /// </summary>
        public int union1;
        public int union2;
    };

    // - SHNF flags for notification display options
    [Flags]
    internal enum SHNF
    {
        STRAIGHTTOTRAY = 0x01,         // Send the notification to the tray
        CRITICAL       = 0x02,         // Display critical notification
        FORCEMESSAGE   = 0x08,         // Forces the notification to go to the top
        DISPLAYON      = 0x00000010,   // turn on the backlight if dimmed or off
        SILENT         = 0x00000020,   // make no sound
        TITLETIME      = 0x00000080,   // Display the tile time instead of the total
        SPINNERS       = 0x100,        // Adds 'spin' arrows to the notification
        SHNF_ALERTONUPDATE = 512,
    };

    /// <summary>
    /// Negative notification codes sent back from the shell notification.
    /// </summary>
    internal enum SHNN
    {
        LINKSEL = (-1000),
        DISMISS = (-1001),
        SHOW = (-1002),
        NAVPREV = (-1003),
        NAVNEXT = (-1004),
    };

    // - SHNP priority; INFORM shows the bubble
    internal enum SHNP
    {
        INFORM = 0x1B1,
    };

    // - SHNUM flags naming the fields SHNotificationUpdate takes over
    [Flags]
    internal enum SHNUM
    {
        DURATION    = 0x0002,
        ICON        = 0x0004,
        HTML        = 0x0008,
        TITLE       = 0x0010,
        SOFTKEYS    = 0x0020,
        SOFTKEYCMDS = 0x0100,
        FLAGS       = 0x0200,
    };

    // - SHNOTIFICATIONDATA structure, with its two soft keys written out in place of the union
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct SHNOTIFICATIONDATA
    {
        public int cbStruct;
        public int dwID;
        public SHNP npPriority;
        /// <summary>
        /// In seconds.
        /// </summary>
        public int csDuration;
        public IntPtr hicon;
        public SHNF grfFlags;
        public Guid clsid;
        public IntPtr hwndSink;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszHTML;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszTitle;
        public IntPtr lParam;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszLeftTitle;
        public IntPtr wpLeftCmd;
        public int grfLeftFlags;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszRightTitle;
        public IntPtr wpRightCmd;
        public int grfRightFlags;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszTodaySK;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszTodayExec;
    };

    internal static class NativeMethods
    {
        [DllImport("aygshell.dll")]
        public static extern int SHNotificationAdd(ref SHNOTIFICATIONDATA data);

        [DllImport("aygshell.dll")]
        public static extern int SHNotificationUpdate(SHNUM grnumUpdateMask, ref SHNOTIFICATIONDATA data);

        [DllImport("aygshell.dll")]
        public static extern int SHNotificationRemove(ref Guid clsid, int dwID);
    }
}
