/*
 * Wraps coredll power calls in disposable objects, so that a power setting lasts as long as the
 * object does. UnattendedMode turns unattended mode on in its constructor and off when disposed or
 * finalized. DevicePowerRequirement sets a power level for a named device and releases the
 * returned handle the same way. A using block undoes the setting promptly instead of waiting for
 * the garbage collector.
 */
using System;
using System.Runtime.InteropServices;

namespace Twaddle.Common
{
    public static class Power
    {
        /// <summary>
        /// Indicates that the device is in a location where users are not normally present — for example, a warehouse — 
        /// but where power is plentiful. In unattended mode, the memory is considered nonpersistent, so that file system 
        /// flushes are very fast.
        /// </summary>
        public class UnattendedMode : IDisposable
        {
            /// <summary>
            /// Message code for PowerPolicyNotify: sent with true to enter the mode and with false
            /// to leave it.
            /// </summary>
            private const int kUnattended = 3;

            [DllImport("Coredll.dll")]
            static extern bool PowerPolicyNotify(int dwMessage, bool dwData);
            
            public UnattendedMode()
            {
                PowerPolicyNotify(kUnattended, true);
            }

            ~UnattendedMode()
            {
                Dispose(false);
            }
            #region IDisposable Members

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            #endregion

            /// <summary>
            /// The disposing argument is not read, so the same notify call runs from Dispose or
            /// from the finalizer. After an explicit Dispose, SuppressFinalize stops the finalizer
            /// from sending it again.
            /// </summary>
            private void Dispose(bool disposing)
            {
                PowerPolicyNotify(kUnattended, false);
            }
        }

        public class DevicePowerRequirement : IDisposable
        {
            [FlagsAttribute]
            public enum PowerFlags : uint
            {
                Name  = 0x00000001,
                Force = 0x00001000
            }

            public enum PowerLevel
            {
                Unknown    = -1,
                FullPower  = 0,
                LowPowerOn = 1,
                StandBy    = 2,
                Sleep      = 3,
                Off        = 4,
            }

            [DllImport("coredll", SetLastError = true)]
            public static extern IntPtr SetPowerRequirement(
                [MarshalAs(UnmanagedType.LPWStr)]string pvName,
                PowerLevel DeviceState,
                PowerFlags DeviceFlags,
                [MarshalAs(UnmanagedType.LPWStr)]string pvSystemState,
                UInt32 StateFlags );

            [DllImport("coredll", SetLastError = true)]
            public static extern uint ReleasePowerRequirement( IntPtr handle );

            /// <summary>
            /// Handle from SetPowerRequirement, kept until Dispose or the finalizer passes it to
            /// ReleasePowerRequirement.
            /// </summary>
            private IntPtr fHandle;

            /// <summary>
            /// Defaults force to true.
            /// </summary>
            public DevicePowerRequirement(String device, PowerLevel level) 
                : this(device,level,true)
            { }

            public DevicePowerRequirement(String device, PowerLevel level, bool force)
            {
                // Name marks pvName as a device name. With force set, the flags become 0x00001001.
                PowerFlags flags = PowerFlags.Name;
                if( force )
                { flags |= PowerFlags.Force; }
                fHandle = SetPowerRequirement(device, level, flags, null, 0);

                // A zero handle means the requirement was not set, so the constructor throws with
                // the device name.
                if (fHandle == IntPtr.Zero)
                { 
                    throw new Exception(String.Format("Unable to set power requirements on {0}",device));
                }
            }

            ~DevicePowerRequirement()
            {
                Dispose(false);
            }

            #region IDisposable Members

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            #endregion

            private void Dispose(bool disposing)
            {
                ReleasePowerRequirement(fHandle);
            }
        }
    }
}
