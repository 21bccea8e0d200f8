/*
 * The handler signature for the SpinnerClick event of NotificationWithSoftKeys.
 */
using System;

namespace Twaddle.Plugin.Basic.UserNotificationEventResponder.ImprovedNotification
{
	public delegate void SpinnerClickEventHandler(object sender, SpinnerClickEventArgs e);
}
