/*
 * Alerts the user when new timeline statuses, mentions or received direct messages are retrieved.
 * Initialise resolves the event source, has the popup manager built through the UI thread, then
 * subscribes one handler per kind. Each handler reads that kind's popup, vibrate and
 * popup-while-active settings, builds a notified-item store from twice the StatusesToDisplay
 * setting, and passes everything to the shared generic NotifyUser. NotifyUser vibrates if asked,
 * skips the popup when this process owns the foreground window unless popup-while-active is on,
 * and queues only items not yet recorded, then records them and shows the popup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using OpenNETCF.Diagnostics;
using Twaddle.Common.Relationship;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.UserNotificationEventResponder
{
	/// <summary>
	/// Event response plugin to alert the user to incoming items
	/// </summary>
	public class Plugin: IEventResponderPlugin
	{
		#region Private methods

		/// <summary>
		/// Native Windows CE calls from coredll.dll, used to find which process owns the foreground
		/// window.
		/// </summary>
		[DllImport("coredll.dll", EntryPoint="GetForegroundWindow", SetLastError=true)]
		private static extern IntPtr GetForegroundWindow();

		[DllImport("coredll.dll", EntryPoint="GetWindowThreadProcessId", SetLastError=true)]
		public static extern uint GetWindowThreadProcessId(IntPtr hwnd, out uint lpdwProcessId);

		#endregion

		#region IEventResponderPlugin Members

		private IDependencyResolver fResolver;
		private IEventSource fSource;
		private IEventSink fSink;
		private PopupNotificationManager fPopUp;

		public void Initialise(IDependencyResolver resolver)
		{
			fResolver = resolver;
			fSource = fResolver.Resolve<IEventSource>();
			fSink = fResolver.Resolve<IEventSink>();

			// create me in my thread
			fResolver.Resolve<IUIThread>().Execute(new AnonymousDelegate(
				delegate
				{
					fPopUp = new PopupNotificationManager(fResolver);
					return;
				}), new object[0]);

			// register for events
			fSource.StatusesRetrieved += new EventHandlers.StatusesRetrievedHandler(StatusesRetrieved);
			fSource.MentionsRetrieved += new EventHandlers.MentionsRetrievedHandler(MentionsRetrieved);
			fSource.ReceivedDirectMessagesRetrieved += new EventHandlers.ReceivedDirectMessagesRetrievedHandler(ReceivedDirectMessagesRetrieved);
		}

		public string Id
		{
			get { return "Twaddle.Plugin.Basic.UserNotificationEventResponder"; }
		}

		public string Name
		{
			get { return "User Notification"; }
		}

		public string Description
		{
			get { return "Provides visual, audio and tactile notification of events"; }
		}

		public IPluginConfiguration Configuration(IAppSettings settings)
		{
			return new Configuration(settings);
		}

		public UsageAmount Data
		{
			get { return UsageAmount.Minimal; }
		}

		public UsageAmount Memory
		{
			get { return UsageAmount.Medium; }
		}

		public UsageAmount CPU
		{
			get { return UsageAmount.High; }
		}

		public UsageAmount Battery
		{
			get { return UsageAmount.High; }
		}

		public UsageAmount Storage
		{
			get { return UsageAmount.Minimal; }
		}

		void StatusesRetrieved(IPlugin source, IList<IStatus> statuses)
		{
			IAppSettings appConfig = fResolver.Resolve<IAppSettings>();
			bool popup = appConfig.Get<bool>(Constants.TimelinePopup, Constants.TimelinePopupDefault);
			bool vibrate = appConfig.Get<bool>(Constants.TimelineVibrate, Constants.TimelineVibrateDefault);
			bool onActive = appConfig.Get<bool>(Constants.TimelinePopupActive, Constants.TimelinePopupActiveDefault);
			// The store is built from twice the StatusesToDisplay setting; for example, a setting
			// of 20 passes 40.
			IRelationshipManager<IStatus> notifiedStatus = RelationshipFactory.NotifiedStatusManager(fResolver.Resolve<IDatabaseFactory>(),
				appConfig.Get<int>("StatusesToDisplay", Twaddle.Constants.Default.StatusToDisplay) * 2);

			NotifyUser(statuses, vibrate, popup, onActive, new PopupItemDelegate<IStatus>(PopupStatus), notifiedStatus);
		}

		void ReceivedDirectMessagesRetrieved(IPlugin source, IList<IDirectMessage> messages)
		{
			IAppSettings appConfig = fResolver.Resolve<IAppSettings>();
			bool popup = appConfig.Get<bool>(Constants.MessagePopup, Constants.MessagePopupDefault);
			bool vibrate = appConfig.Get<bool>(Constants.MessageVibrate, Constants.MessageVibrateDefault);
			bool onActive = appConfig.Get<bool>(Constants.MessagePopupActive, Constants.MessagePopupActiveDefault);
			IRelationshipManager<IDirectMessage> notifiedMessages = RelationshipFactory.NotifiedDirectMessageManager(fResolver.Resolve<IDatabaseFactory>(),
				appConfig.Get<int>("StatusesToDisplay", Twaddle.Constants.Default.StatusToDisplay) * 2);
			NotifyUser(messages, vibrate, popup, onActive, new PopupItemDelegate<IDirectMessage>(PopupMessage), notifiedMessages);
		}

		void MentionsRetrieved(IPlugin source, IList<IStatus> mentions)
		{
			IAppSettings appConfig = fResolver.Resolve<IAppSettings>();
			bool popup = appConfig.Get<bool>(Constants.MentionPopup, Constants.MentionPopupDefault);
			bool vibrate = appConfig.Get<bool>(Constants.MentionVibrate, Constants.MentionVibrateDefault);
			bool onActive = appConfig.Get<bool>(Constants.MentionPopupActive, Constants.MentionPopupActiveDefault);
			IRelationshipManager<IStatus> notifiedStatus = RelationshipFactory.NotifiedStatusManager(fResolver.Resolve<IDatabaseFactory>(),
				appConfig.Get<int>("StatusesToDisplay", Twaddle.Constants.Default.StatusToDisplay) * 2);

			NotifyUser(mentions, vibrate, popup, onActive, new PopupItemDelegate<IStatus>(PopupStatus), notifiedStatus);
		}

		/// <summary>
		/// Lets NotifyUser add an item to the popup without knowing whether it is a status or a
		/// direct message.
		/// </summary>
		delegate void PopupItemDelegate<T>(T item);

		private void NotifyUser<T>(IList<T> items, bool vibrate, bool popup, bool onActive, PopupItemDelegate<T> adder, IRelationshipManager<T> notified)
		{
			// Vibration does not depend on the popup settings. It happens once per batch, even
			// when the batch is empty or every item was already notified.
			if(vibrate)
			{
				UserNotification.Vibrate(fResolver.Resolve<ICommandQueue>());
			}

			// determine whether to show popup
			if(popup)
			{
				// The foreground window's owning process is compared with this one; if they match
				// and onActive is false, the method returns without a popup, after any vibration
				// above.
				uint currentProcessId = (uint)ProcessHelper.GetCurrentProcessID();
				IntPtr foregroundWindow = GetForegroundWindow();
				uint foregroundProcessID = 0;
				GetWindowThreadProcessId(foregroundWindow, out foregroundProcessID);

				if(foregroundProcessID == currentProcessId && !onActive)
				{
					return;
				}

				List<T> unnotified = new List<T>(items.Count);
				foreach(T item in items)
				{
					// Only items not yet in the store reach adder, and each of those is recorded
					// even if adder skips it, as PopupStatus does for the user's own statuses.
					if(!notified.Exists(item))
					{
						adder(item);
						unnotified.Add(item);
					}
				}

				// add any unnotified to the set
				if(unnotified.Count > 0)
				{
					// New items are stored in one bulk call, and the popup is shown only when at
					// least one item was new.
					notified.BulkCreate(unnotified.ToArray());
					fPopUp.Show();
				}
			}
		}

		void PopupStatus(IStatus item)
		{
			// do not notify for myself
			if(item.User.Id != fResolver.Resolve<IUserInfo>().Id)
			{
				fPopUp.Add(item);
			}
		}

		void PopupMessage(IDirectMessage message)
		{
			// Direct messages are added without the author check that PopupStatus applies.
			fPopUp.Add(message);
		}

		#endregion
	}
}
