using System;

namespace Twaddle.Plugin.Basic.UserNotificationEventResponder.ImprovedNotification
{
    /// <summary>
    /// EventArguments to be used by the Spinner clicked event.  Indicates the direction of the spin
    /// </summary>
    public class SpinnerClickEventArgs : EventArgs
    {
        /// <summary>
        /// Set once in the constructor and read-only after that.
        /// </summary>
        private bool forward;

        /// <summary>
        /// Constructor for Event Arguments for the notification spinner clicked
        /// </summary>
        /// <param name="forward">True indicates forwards otherwise backwards</param>
        public SpinnerClickEventArgs(bool forward)
        {
            this.forward = forward;
        }

        /// <summary>
        /// True if the spin is forwards or up, otherwise false
        /// </summary>
        public bool Forward
        {
            get { return forward; }
        }
    }
}
