namespace Twaddle.Plugin.Basic.UserNotificationEventResponder.ImprovedNotification
{
	/// <summary>
	/// What the notification does when a soft key is pressed; the value is the shell's soft key
	/// flag.
	/// </summary>
	public enum SoftKeyType
	{
		StayOpen = 2,
	}
}
