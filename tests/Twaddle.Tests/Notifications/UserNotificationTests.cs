/*
 * Drives the user notification responder plug-in through real task fetches, and reaches its
 * private popup by reflection. Per-kind settings (popup, popup while the program is active,
 * vibrate) decide whether a new status or direct message shows, lights the LED and is recorded as
 * notified. xUnit builds a new instance for each test, so the constructor runs before every test.
 * It resolves the plug-in once into a static field, turns all notification off, fetches what the
 * server already holds and dismisses the popup, so each test sees only what it posts. Dispose
 * turns everything off again. The last test builds its own popup manager, with a Forms recorder
 * injected for the reply forms.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using Microsoft.WindowsCE.Forms;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Tests.Support;
using Twaddle.UI;
using Twaddle.UI.Controls.Settings;
using Twaddle.UI.Utilities;
using Xunit;
using PluginInfo = Twaddle.UI.Utilities.Plugin;

namespace Twaddle.Tests.Notifications
{
	/// <summary>
	/// The user notification plug-in as the program starts it, answering the events the task
	/// plug-ins raise. Here the program is always in front: the window stand-in reports this
	/// process as the owner of the foreground window.
	/// </summary>
	[Collection("Program")]
	public class UserNotificationTests : IDisposable
	{
		private const string kPlugin = "Twaddle.Plugin.Basic.UserNotificationEventResponder";
		/// <summary>
		/// Task plug-ins that Fetch runs: home timeline, mentions and received direct messages.
		/// </summary>
		private const string kHome = "Twaddle.Plugin.Basic.HomeTimelineTask";
		private const string kMentions = "Twaddle.Plugin.Basic.MentionsTask";
		private const string kReceivedDMs = "Twaddle.Plugin.Basic.ReceivedDirectMessagesTask";

		/// <summary>
		/// Static because each test gets a new instance; resolving once keeps every test and every
		/// constructor's priming on the same popup.
		/// </summary>
		private static IEventResponderPlugin sPlugin;
		/// <summary>
		/// Keyed by user name only, so each user is authorised through XAuth once per run and a
		/// later password for the same name is ignored.
		/// </summary>
		private static Dictionary<string, TokenDetails> sTokens = new Dictionary<string, TokenDetails>();

		private ProgramFixture fProgram;

		/// <summary>
		/// What the server holds already is fetched quietly first, then the popup is cleared.
		/// </summary>
		public UserNotificationTests(ProgramFixture program)
		{
			fProgram = program;
			if (sPlugin == null)
			{
				sPlugin = Plugins.Responder(kPlugin);
			}
			// Turns every kind off first, so the priming fetches below raise no popup, LED or
			// vibration whatever an earlier test left set.
			Dispose();
			Fetch(kHome);
			Fetch(kMentions);
			Fetch(kReceivedDMs);
			// Empties the popup's queue, so the caption counts in each test start from "1 of 1".
			Answer(Popup(sPlugin), "DismissAll");
		}

		/// <summary>
		/// No popups and no vibrating for what other tests fetch.
		/// </summary>
		public void Dispose()
		{
			// These three names complete the setting keys that Set builds, e.g.
			// "UserNotification_Mention_Popup".
			foreach (string kind in new string[] { "Timeline", "Mention", "Message" })
			{
				Set(kind, false, false, false);
			}
		}

		[Fact]
		public void ANewStatusFromAFriendPopsUpAndVibratesOnce()
		{
			// Mentions are set to pop up too, so the closing check proves the repeat is held back
			// because it was already notified, not because mentions are off.
			Set("Timeline", true, true, true);
			Set("Mention", true, true, false);
			// The @alice lets the same status come back from the Mentions task; the Guid makes the
			// text unique, so the Contains checks match only this status.
			IStatus status = Post("bob", "builder42", "@alice look " + Guid.NewGuid().ToString("N"));

			// The LED line is written to Console.Error during the fetch, so it is captured only
			// inside this delegate.
			string device = DeviceOutput(delegate { Fetch(kHome); });
			object popup = Popup(sPlugin);
			Assert.Contains("Led: SetLedStatus(1, On)", device);
			// Notified is true only for exactly one row, so a status recorded twice also fails.
			Assert.True(Notified("NotifiedStatus", "StatusId", status.Id));
			Assert.True((bool)Property(popup, "Visible"));
			Assert.EndsWith("1 of 1", (string)Property(popup, "Caption"));
			Assert.Contains(status.Text, (string)Property(popup, "Text"));

			// The same status comes again as a mention: it was notified already.
			Answer(popup, "DismissAll");
			Fetch(kMentions);
			Assert.False((bool)Property(popup, "Visible"));
		}

		[Fact]
		public void InFrontOnlyEvenIfActivePopsUpAndOwnStatusesNeverShow()
		{
			// A popup is allowed but not while the program is active, and it is always in front
			// here, so nothing may show.
			Set("Timeline", true, false, false);
			IStatus fromBob = Post("bob", "builder42", "quiet " + Guid.NewGuid().ToString("N"));
			string device = DeviceOutput(delegate { Fetch(kHome); });
			Assert.False((bool)Property(Popup(sPlugin), "Visible"));
			// A status held back in this way is not recorded as notified either.
			Assert.False(Notified("NotifiedStatus", "StatusId", fromBob.Id));
			Assert.DoesNotContain("Led:", device);

			Set("Timeline", true, true, false);
			// Posted as the program's own account: it is recorded as notified below, but no popup
			// shows even with PopupActive on.
			IStatus mine = Post(ProgramFixture.kUser, ProgramFixture.kPassword, "mine " + Guid.NewGuid().ToString("N"));
			Fetch(kHome);
			Assert.True(Notified("NotifiedStatus", "StatusId", mine.Id));
			Assert.False((bool)Property(Popup(sPlugin), "Visible"));
		}

		[Fact]
		public void AReceivedDirectMessagePopsUpInFrontByDefaultAndOnlyOnce()
		{
			// Only the two popup keys are set, so Vibrate stays off as Dispose left it.
			fProgram.Resolver.Resolve<IAppSettings>().Set("UserNotification_Message_Popup", true);
			fProgram.Resolver.Resolve<IAppSettings>().Set("UserNotification_Message_PopupActive", true);
			// Sent from bob to CurrentUserInfo.Id, the program's own user, so the
			// received-messages task fetches it.
			IDirectMessage message = Send("bob", "builder42", "ladder " + Guid.NewGuid().ToString("N"));
			Fetch(kReceivedDMs);
			object popup = Popup(sPlugin);
			Assert.True(Notified("NotifiedDirectMessage", "DirectMessageId", message.Id));
			Assert.StartsWith("Twaddle - Message - ", (string)Property(popup, "Caption"));
			Assert.EndsWith("1 of 1", (string)Property(popup, "Caption"));

			Answer(popup, "DismissAll");
			// Delivers the same message again straight through the event sink; Drain then runs
			// what the listeners queued before the check.
			fProgram.Resolver.Resolve<IEventSink>().OnReceivedDirectMessagesRetrieved(new List<IDirectMessage> { message });
			Plugins.Drain();
			Assert.False((bool)Property(popup, "Visible"));
		}

		[Fact]
		public void ThePopupsSoftKeysAndLinksActOnTheItemShown()
		{
			PluginInfo info = Plugins.Info<IEventResponderPlugin>(kPlugin);
			UI.MiniDI.IDependencyInjector injector = null;
			// ResolverFor fills injector through the ref argument, and the next two lines use it
			// to replace the post and message forms.
			IDependencyResolver resolver = UI.MiniDI.Container.ResolverFor(info, info.CreateInstance<IPlugin>(), ref injector);
			Forms forms = new Forms();
			// Both builders return the same Forms object, so one recorder sees both the status
			// reply and the message reply.
			injector.Inject<IPostForm>(new UI.MiniDI.DelegateBuilder<IPostForm>((r, name) => forms));
			injector.Inject<ISendMessageForm>(new UI.MiniDI.DelegateBuilder<ISendMessageForm>((r, name) => forms));
			// The manager type is created by reflection with the resolver as its only constructor
			// argument; it is IDisposable and is disposed at the end of the test.
			IDisposable manager = (IDisposable)Activator.CreateInstance(
				sPlugin.GetType().Assembly.GetType("Twaddle.Plugin.Basic.UserNotificationEventResponder.PopupNotificationManager"), resolver);
			// This manager's own popup, separate from the one sPlugin drives, so the shared popup
			// is left untouched.
			object popup = Field(manager, "fPopUp");

			IStatus first = Post("bob", "builder42", "first " + Guid.NewGuid().ToString("N"));
			IStatus second = Post("bob", "builder42", "second " + Guid.NewGuid().ToString("N"));
			IDirectMessage message = Send("bob", "builder42", "third " + Guid.NewGuid().ToString("N"));
			Add(manager, typeof(IStatus), first);
			Add(manager, typeof(IStatus), second);
			Add(manager, typeof(IDirectMessage), message);
			manager.GetType().GetMethod("Show").Invoke(manager, null);
			// Three items are queued and the first one is shown, hence "1 of 3".
			Assert.EndsWith("1 of 3", (string)Property(popup, "Caption"));

			// Dismiss: the next item is shown.
			Call(popup, "OnLeftSoftKeyClick", EventArgs.Empty);
			// The count falls to the two items left, and the second status is now the one shown.
			Assert.EndsWith("1 of 2", (string)Property(popup, "Caption"));
			Assert.Contains(second.Text, (string)Property(popup, "Text"));

			// Reply to a status opens the post form for it, to a message the message form.
			Call(popup, "OnRightSoftKeyClick", EventArgs.Empty);
			// Show(IStatus) recorded the second status; the popup then moves on to the message, as
			// its caption prefix shows.
			Assert.Equal(second.Id, forms.Status.Id);
			Assert.StartsWith("Twaddle - Message - ", (string)Property(popup, "Caption"));
			Call(popup, "OnRightSoftKeyClick", EventArgs.Empty);
			Assert.Equal(message.Id, forms.Message.Id);
			// For a message, the reply form gets the sender as well as the message, through
			// Show(IUser, IDirectMessage).
			Assert.Equal(message.Sender.Id, forms.User.Id);
			// With its last item answered the queue is empty, so the popup hides.
			Assert.False((bool)Property(popup, "Visible"));
			// Reply with nothing queued does nothing.
			Call(popup, "OnRightSoftKeyClick", EventArgs.Empty);

			// The "Dismiss All" link in the text, pressed on the second item: what comes next
			// is shown from its first item.
			Add(manager, typeof(IStatus), first);
			Add(manager, typeof(IStatus), second);
			manager.GetType().GetMethod("Show").Invoke(manager, null);
			// The spinner event args are built by reflection; afterwards the text carries the
			// Dismiss All link, which Answer then follows.
			Call(popup, "OnSpinnerClick", Activator.CreateInstance(sPlugin.GetType().Assembly.GetType(
				"Twaddle.Plugin.Basic.UserNotificationEventResponder.ImprovedNotification.SpinnerClickEventArgs"), new object[] { true }));
			Assert.Contains("<a href=\"DismissAll\">", (string)Property(popup, "Text"));
			Answer(popup, "DismissAll");
			// DismissAll drops both queued items at once.
			Assert.False((bool)Property(popup, "Visible"));
			Add(manager, typeof(IStatus), first);
			Add(manager, typeof(IStatus), second);
			manager.GetType().GetMethod("Show").Invoke(manager, null);
			Assert.EndsWith("1 of 2", (string)Property(popup, "Caption"));
			// Disposes the manager built for this test only.
			manager.Dispose();
		}

		/// <summary>
		/// Writes all three keys for a kind; e.g. Set("Mention", true, true, false) pops up even
		/// while in front but does not vibrate.
		/// </summary>
		private void Set(string kind, bool popup, bool popupActive, bool vibrate)
		{
			IAppSettings settings = fProgram.Resolver.Resolve<IAppSettings>();
			settings.Set("UserNotification_" + kind + "_Popup", popup);
			settings.Set("UserNotification_" + kind + "_PopupActive", popupActive);
			settings.Set("UserNotification_" + kind + "_Vibrate", vibrate);
		}

		/// <summary>
		/// A task as Refresh runs it, then what the listeners of its events queued (the vibrating).
		/// </summary>
		private static void Fetch(string id)
		{
			Plugins.Run(Plugins.TaskPlugin(id).InstantiateTask());
			// Drain runs what the task's event listeners queued, such as popups and vibration, so
			// they are done before the caller asserts.
			Plugins.Drain();
		}

		/// <summary>
		/// What the device stand-ins written in managed code (the LED) write while the action runs.
		/// </summary>
		private static string DeviceOutput(Action action)
		{
			// Console.Error is swapped for the duration of the action and restored in finally,
			// even if the action throws.
			TextWriter original = Console.Error;
			StringWriter written = new StringWriter();
			Console.SetError(written);
			try
			{
				action();
			}
			finally
			{
				Console.SetError(original);
			}
			// Read after the original writer is back, so nothing written after the action lands in
			// the result.
			return written.ToString();
		}

		private TokenDetails Token(string user, string password)
		{
			if (!sTokens.ContainsKey(user))
			{
				TokenDetails token;
				// Perform returns the token through an out parameter; it is cached above, so this
				// runs once per user.
				new XAuthCommand(user, password).Perform(out token);
				sTokens[user] = token;
			}
			return sTokens[user];
		}

		private IStatus Post(string user, string password, string text)
		{
			TokenDetails token = Token(user, password);
			IStatus status;
			// The update is signed with that user's token and secret, so it is posted as that
			// user.
			new StatusUpdate(fProgram.Resolver, token.Token, token.Secret, text).Perform(out status);
			return status;
		}

		private IDirectMessage Send(string user, string password, string text)
		{
			TokenDetails token = Token(user, password);
			IDirectMessage message;
			// Addressed to CurrentUserInfo.Id, the program's own user.
			new DirectMessageNewCommand(fProgram.Resolver, token.Token, token.Secret, text, CurrentUserInfo.Id).Perform(out message);
			return message;
		}

		private static bool Notified(string table, string column, long id)
		{
			// The table and column names come only from test constants and are formatted into the
			// SQL; the id is bound as a parameter.
			return Database.ExecuteScalar<long>(string.Format("select count(*) from {0} where {1} = @Id", table, column),
				new Database.QueryParameter("@Id", id, DbType.Int64)) == 1;
		}

		private static object Popup(IEventResponderPlugin plugin)
		{
			// The plug-in's fPopUp field holds the popup manager, and the manager's own fPopUp
			// field holds the popup control.
			return Field(Field(plugin, "fPopUp"), "fPopUp");
		}

		/// <summary>
		/// A link in the popup's text chosen, as the shell reports it.
		/// </summary>
		private static void Answer(object popup, string link)
		{
			// Calls the popup's private OnResponseSubmitted with the link's href, as the Windows
			// CE notification raises it.
			Call(popup, "OnResponseSubmitted", new ResponseSubmittedEventArgs(link));
		}

		private static void Add(object manager, Type type, object item)
		{
			// Add is overloaded, so asking for the method by parameter type picks the status or
			// the message overload.
			manager.GetType().GetMethod("Add", new Type[] { type }).Invoke(manager, new object[] { item });
		}

		private static object Field(object target, string name)
		{
			// Finds private instance fields only; a name that does not exist gives null from
			// GetField, and GetValue then throws.
			return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		private static object Property(object target, string name)
		{
			return target.GetType().GetProperty(name).GetValue(target, null);
		}

		private static void Call(object target, string name, params object[] args)
		{
			// Non-public instance methods only; exceptions thrown by the method come back wrapped
			// in a TargetInvocationException.
			target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
		}

		/// <summary>
		/// Records what the popup's Reply asks the post and message forms to show.
		/// </summary>
		private class Forms : IPostForm, ISendMessageForm
		{
			/// <summary>
			/// Set only by the two Show overloads a reply uses; every other overload does nothing.
			/// </summary>
			public IStatus Status;
			public IUser User;
			public IDirectMessage Message;

			public void Show() { }
			public void Show(IStatus status) { Status = status; }
			public void Show(IStatus status, string text) { }
			public void Show(IPendingTweet pending) { }
			public void Show(IUser user, IDirectMessage message) { User = user; Message = message; }
			public void Show(IUser user, IStatus status) { }
			public void Show(IPendingDirectMessage pending) { }
		}
	}
}
