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
}
