/*
 * Holds the settings keys and default values for notifications: a popup, a popup-while-active and
 * a vibrate flag for each of timeline statuses, mentions and direct messages. The notification
 * plugin reads each key together with its matching default, so a default applies only until a
 * value is stored under that key.
 */
namespace Twaddle.Plugin.Basic.UserNotificationEventResponder
{
	static class Constants
	{
		//Popup strings
		public static string TimelinePopup = "UserNotification_Timeline_Popup";
		public static bool TimelinePopupDefault = true;

		public static string TimelinePopupActive = "UserNotification_Timeline_PopupActive";
		/// <summary>
		/// The PopupActive flags decide whether a popup still appears while a window of this
		/// process is in the foreground.
		/// </summary>
		public static bool TimelinePopupActiveDefault = false;

		public static string TimelineVibrate = "UserNotification_Timeline_Vibrate";
		public static bool TimelineVibrateDefault = false;

		public static string MentionPopup = "UserNotification_Mention_Popup";
		public static bool MentionPopupDefault = true;

		public static string MentionPopupActive = "UserNotification_Mention_PopupActive";
		public static bool MentionPopupActiveDefault = false;

		public static string MentionVibrate = "UserNotification_Mention_Vibrate";
		public static bool MentionVibrateDefault = true;

		public static string MessagePopup = "UserNotification_Message_Popup";
		public static bool MessagePopupDefault = true;

		public static string MessagePopupActive = "UserNotification_Message_PopupActive";
		public static bool MessagePopupActiveDefault = true;

		public static string MessageVibrate = "UserNotification_Message_Vibrate";
		public static bool MessageVibrateDefault = true;
	}
}
