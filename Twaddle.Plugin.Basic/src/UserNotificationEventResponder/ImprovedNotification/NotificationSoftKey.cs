/*
 * Pairs a soft key type with its title; neither can change after construction. The one-argument
 * constructor uses a single space as the title.
 */
using System;

namespace Twaddle.Plugin.Basic.UserNotificationEventResponder.ImprovedNotification
{
	public class NotificationSoftKey
	{
		private string title;
		private SoftKeyType type;
		public NotificationSoftKey(SoftKeyType type)
			: this(type, " ")
		{
		}

		public NotificationSoftKey(SoftKeyType type, string title)
		{
			this.title = title;
			this.type = type;
		}
		public string Title
		{
			get { return title; }
		}

		public SoftKeyType Type
		{
			get { return type; }
		}
	}
}
