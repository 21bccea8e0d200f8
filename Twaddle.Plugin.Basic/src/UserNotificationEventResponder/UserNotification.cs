/*
 * Queues a command that flashes a device LED in a timed on/off pattern while the device is kept in
 * unattended mode. Vibrate only enqueues a VibrateCommand. When that command runs, Perform
 * switches LED 1 on, starts a one-shot timer and blocks on an event. Each TimerTick flips the LED,
 * rearms the timer, and sets the event once the cycle count reaches kRepeatCycle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Twaddle.Interface;
using static Twaddle.Common.Power;
using OpenNETCF.WindowsCE.Notification;

namespace Twaddle.Plugin.Basic.UserNotificationEventResponder
{
    //
    // http://social.msdn.microsoft.com/Forums/en/smartdevices/thread/e4c25b8f-ab06-489b-8676-ad1f69c00c70
    // http://msdn.microsoft.com/en-us/library/aa452878.aspx
    //
    public static class UserNotification
    {
        [DllImport( "aygshell.dll", EntryPoint="Vibrate" )]
        private static extern int Vibrate(int cvn, IntPtr rgvn, bool fRepeat, uint dwTimeout);
        [DllImport( "aygshell.dll", EntryPoint="VibrateStop" )]
        private static extern int VibrateStop();

        public static void Vibrate(ICommandQueue queue)
        {
            queue.Queue<int>( new VibrateCommand() );
        }

        #region classes
        private const uint kInfinite = 0xFFFFFFFF;
        private const int  kRepeat = 3;
        private const int  kPeriodOn = 500;
        private const int  kPeriodOff = 300;
        /// <summary>
        /// There are two state changes per repeat, giving 6; because fCycle starts at 1, the event
        /// is set on the fifth tick.
        /// </summary>
        private const int  kRepeatCycle = kRepeat * 2;

        private class VibrateCommand : ICommand<int>
        {
            public bool Perform(out int result)
            {
                // Unattended mode is entered for the whole flash and left when the using block
                // disposes the UnattendedMode object.
                using( new UnattendedMode() )
                {
                    // The event exists before the timer starts, so every tick has an event it can
                    // set.
                    fBlock  = new AutoResetEvent( false );
                    fLed.SetLedStatus( 1, fState );
                    // The timer fires once (period Infinite) after kPeriodOn ms, and every later
                    // tick is armed by TimerTick itself.
                    fTimer  = new Timer( new TimerCallback( this.TimerTick ), null, UserNotification.kPeriodOn, Timeout.Infinite );
                    // The calling thread waits here until the final tick sets the event.
                    fBlock.WaitOne();
                    // The timer is disposed only after the wait, when the last tick has chosen not
                    // to rearm it.
                    fTimer.Dispose();
                    fBlock.Close();

                    fTimer  = null;
                    fBlock  = null;
                }

                result  = 0;

                return true;
            }

            public string Id
            {
                get { return "Vibrate"; }
            }

            public bool RequiresNetwork
            {
                get { return false; }
            }

            private void TimerTick(object state)
            {
                int period = 0;
                fCycle++;

                if( fState == Led.LedState.On )
                {
                    fState = Led.LedState.Off;
                    period = UserNotification.kPeriodOn;
                }
                else
                {
                    fState = Led.LedState.On;
                    period = UserNotification.kPeriodOff;
                }

                fLed.SetLedStatus( 1, fState );

                // Trace: ticks raise fCycle to 2, 3, 4, 5 and 6, and the LED goes Off, On, Off,
                // On, Off. The event is set at about 500+500+300+500+300 = 2100 ms, with the LED
                // left off.
                if( fCycle >= kRepeatCycle )
                {
                    fBlock.Set();
                }
                else
                {
                    // The Off-to-On change rearms the timer with kPeriodOn and the On-to-Off
                    // change with kPeriodOff, as set in the branches above.
                    fTimer.Change( period, Timeout.Infinite );
                }
            }

            private AutoResetEvent fBlock;
            private Timer          fTimer;
            private Led         fLed     = new Led();
            /// <summary>
            /// Starting at 1 rather than 0 makes the pattern end after five ticks instead of six.
            /// </summary>
            private int         fCycle   = 1;
            private Led.LedState fState   = Led.LedState.On;
        }
        #endregion
    }
}
