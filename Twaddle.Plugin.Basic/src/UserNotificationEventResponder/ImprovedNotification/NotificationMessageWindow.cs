/*
 * Receives the native notification and soft-key messages for NotificationWithSoftKeys objects and
 * turns them into calls on the matching object. The owner passes in the dictionary that maps
 * notification ids to those objects. WndProc picks an entry by id, from the NMSHN structure in one
 * message or from the packed WParam in the other, and raises the matching balloon, link, spinner
 * or soft-key event on it.
 */
using Microsoft.WindowsCE.Forms;

namespace Twaddle.Plugin.Basic.UserNotificationEventResponder.ImprovedNotification
{
	internal class NotificationMessageWindow : MessageWindow
	{
		/// <summary>
		/// The same dictionary instance the owner passed in, so entries the owner adds or removes
		/// later are seen here.
		/// </summary>
		private System.Collections.Generic.Dictionary<int, NotificationWithSoftKeys> m_notifications;

		public NotificationMessageWindow(System.Collections.Generic.Dictionary<int, NotificationWithSoftKeys> notifications)
		{
			m_notifications = notifications;
		}

		protected override void WndProc(ref Message m)
		{
			uint wParam;
			int notificationId;

			switch (m.Msg)
			{
                // LParam points to an NMSHN structure. Its idFrom selects the notification and its
                // code selects the event. An id missing from the dictionary throws
                // KeyNotFoundException.
                case 78:
                    NMSHN shn = (NMSHN)System.Runtime.InteropServices.Marshal.PtrToStructure(m.LParam, typeof(NMSHN));
                    NotificationWithSoftKeys notification = m_notifications[shn.idFrom];
                    // Codes not listed below are ignored.
                    switch (shn.code)
                    {
                        case SHNN.DISMISS:
                            notification.OnBalloonChanged(new Microsoft.WindowsCE.Forms.BalloonChangedEventArgs(false));
                            break;

                        case SHNN.SHOW:
                            notification.OnBalloonChanged(new Microsoft.WindowsCE.Forms.BalloonChangedEventArgs(true));
                            break;

                        case SHNN.LINKSEL:
                            // For a link selection, union1 holds a pointer to a Unicode string,
                            // which is passed on as the response text.
                            string payload = System.Runtime.InteropServices.Marshal.PtrToStringUni((System.IntPtr)shn.union1);
                            notification.OnResponseSubmitted(new Microsoft.WindowsCE.Forms.ResponseSubmittedEventArgs(payload));
                            break;

                        case SHNN.NAVNEXT:
                            notification.OnSpinnerClick(new SpinnerClickEventArgs(true));
                            break;

                        case SHNN.NAVPREV:
                            notification.OnSpinnerClick(new SpinnerClickEventArgs(false));
                            break;
                    }
					break;

				// Only the low 16 bits of WParam are used. The high byte of those is the
				// notification id and the low byte is the key. Example: 0x0301 gives notification
				// 3 and key 1, which counts as the right soft key.
				case 273:
                    wParam = ((uint)(int)m.WParam) & 0xFFFF;
                    notificationId = (int)(wParam >> 8);
                    
                    byte key = (byte)(wParam & 0xFF);
                    NotificationWithSoftKeys keyNotification = m_notifications[notificationId];
                    // Key 0 is the left soft key; every other value counts as the right one.
                    if (key == 0)
						keyNotification.OnLeftSoftKeyClick(System.EventArgs.Empty);
					else
						keyNotification.OnRightSoftKeyClick(System.EventArgs.Empty);
					break;
			}
			// Every message, handled or not, is still passed to the base class.
			base.WndProc(ref m);
		}
	}
}
