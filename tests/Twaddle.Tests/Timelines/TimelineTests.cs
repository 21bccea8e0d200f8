using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using Twaddle.Common.Relationship;
using Twaddle.Common.Repository;
using Twaddle.Common.Twitter.Types;
using Twaddle.Common.UI;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Tests.Support;
using Twaddle.UI;
using Twaddle.UI.PeriodicUpdater;
using Xunit;

namespace Twaddle.Tests.Timelines
{
	/// <summary>
	/// Each view fed by its task: the task's Command fetches from the stand-in server, the task
	/// stores what is new and raises its event, and the view's preload reads the database.
	/// </summary>
	[Collection("Program")]
	public class TimelineTests
	{
		/// <summary>
		/// Prefix joined to task and view names to form plugin ids, as in kBasic +
		/// "HomeTimelineTask".
		/// </summary>
		private const string kBasic = "Twaddle.Plugin.Basic.";
		private const string kUpdate = "http://api.twitter.com/1/statuses/update.xml";
		private const string kNewMessage = "http://api.twitter.com/1/direct_messages/new.xml";

		private ProgramFixture fProgram;

		public TimelineTests(ProgramFixture program)
		{
			fProgram = program;
		}

		private string Post(string user, string password, string text, params string[] parameters)
		{
			// The status text goes first; any extra parameters follow as name, value pairs.
			List<string> all = new List<string> { "status", text };
			all.AddRange(parameters);
			fProgram.RequestAs(user, password, HTTPVerb.POST, kUpdate, all.ToArray());
			return text;
		}

		/// <summary>
		/// Posts a second after anything before it, so the status sorts strictly newest (dates are
		/// in whole seconds).
		/// </summary>
		private string Newest(string user, string password, string text)
		{
			// 1100 ms rather than 1000, so the created_at second is strictly later than that of
			// any earlier post.
			Thread.Sleep(1100);
			return Post(user, password, text);
		}

		private string Message(string user, string password, string to, string text)
		{
			fProgram.RequestAs(user, password, HTTPVerb.POST, kNewMessage, "screen_name", to, "text", text);
			return text;
		}

		private static ITask Task(string name)
		{
			return Plugins.TaskPlugin(kBasic + name).InstantiateTask();
		}

		private IStatusRepository Statuses()
		{
			return RepositoryFactory.StatusRespository(fProgram.Resolver.Resolve<IDatabaseFactory>());
		}

		private static string TimeZoneOf(long userId)
		{
			return Database.ExecuteScalar<string>("select Timezone from User where Id = @Id",
				new Database.QueryParameter("@Id", userId, System.Data.DbType.Int64));
		}

		/// <summary>
		/// Runs the task, then shows what a view started afterwards preloads from the database.
		/// </summary>
		private static List<string> Preloaded(string task, string view, string list = null)
		{
			// Plugins.Run also drains the queue; the view is made only afterwards, so what it
			// shows comes from its preload of the database; list picks one named list.
			Plugins.Run(Task(task));
			return Plugins.Shown(Plugins.Preloaded(Plugins.View(kBasic + view)), list);
		}

		/// <summary>
		/// A geotagged status the Timeline task stores, then a retweet of it as the task would store
		/// one: both keep its coordinates, and its author keeps her time zone.
		/// </summary>
		[Fact]
		public void StoredStatusesKeepTheirCoordinatesAndTheirAuthorsTimeZone()
		{
			// The lat and long parameters geotag the post; expected holds the same values as
			// floats.
			string posted = fProgram.RequestAs("carol", "singsong", HTTPVerb.POST, kUpdate,
				"status", "Geotagged " + Guid.NewGuid(), "lat", "53.96", "long", "-1.08");
			long id = long.Parse(Regex.Match(posted, "<id>(\\d+)</id>").Groups[1].Value);
			IStatusRepository statuses = Statuses();
			float?[] expected = { 53.96f, -1.08f };
			Plugins.Run(Task("HomeTimelineTask"));
			// Read back from the repository after the task stored the fetched status.
			Assert.Equal(expected, new[] { statuses.ById(id).Latitude, statuses.ById(id).Longitude });
			Assert.Equal("Paris", TimeZoneOf(15003));

			// Keeps the answer from its first <status> tag on, dropping anything before it.
			string original = posted.Substring(posted.IndexOf("<status>"));
			// Builds status 99000010 from the original's <user> element (Singleline lets .* span
			// lines) and the original renamed to retweeted_status; storing it must leave the
			// original's coordinates as they were.
			statuses.UpdateStatusList(new List<IStatus>(XmlSerialiserFactory.Get<IStatus[]>().Deserialise("<statuses><status><id>99000010</id>" +
				Regex.Match(original, "<user>.*</user>", RegexOptions.Singleline).Value + original.Replace("status>", "retweeted_status>") + "</status></statuses>")));
			Assert.Equal(expected, new[] { statuses.ById(id).Latitude, statuses.ById(id).Longitude });
		}

		/// <summary>
		/// A status that answers nothing, stored with empty reply ids, reads back as no reply.
		/// </summary>
		[Fact]
		public void AStatusStoredWithoutReplyIdsReadsBackAsNoReply()
		{
			string posted = fProgram.RequestAs("bob", "builder42", HTTPVerb.POST, kUpdate, "status", "No reply " + Guid.NewGuid());
			long id = long.Parse(Regex.Match(posted, "<id>(\\d+)</id>").Groups[1].Value);
			IStatusRepository statuses = Statuses();
			Plugins.Run(Task("HomeTimelineTask"));
			// Writes the stored status through the database status cache, and then the reply id is
			// read back again.
			new Twaddle.UI.Cache.DatabaseStatusCache().Add(id, statuses.ById(id));
			Assert.Null(statuses.ById(id).InReplyToStatusId);
		}

		[Fact]
		public void TimelineShowsTheUsersAndFriendsStatusesNewestFirst()
		{
			string own = Post("alice", "wonderland", "Timeline own " + Guid.NewGuid());
			string friends = Newest("bob", "builder42", "Timeline friend " + Guid.NewGuid());

			List<string> shown = Preloaded("HomeTimelineTask", "HomeTimelineFormControl");
			// The friend posted last, a whole second later, so the friend's status is on top.
			Assert.Equal(friends, shown[0]);
			Assert.Contains(own, shown);
		}

		[Fact]
		public void RefreshAddsANewStatusAndASecondRefreshNothing()
		{
			// Preloaded before the new post, so only the refresh can bring it in.
			IFormControl view = Plugins.Preloaded(Plugins.View(kBasic + "HomeTimelineFormControl"));
			string text = Newest("carol", "singsong", "Refresh " + Guid.NewGuid());
			Plugins.Run(view.RefreshTask());
			Assert.Equal(text, Plugins.Shown(view)[0]);

			// Counts StatusesRetrieved during a second refresh: nothing new on the server must
			// raise no event and leave the top item as it was.
			int raised = 0;
			EventHandlers.StatusesRetrievedHandler count = (source, statuses) => ++raised;
			IEventSource events = fProgram.Resolver.Resolve<IEventSource>();
			events.StatusesRetrieved += count;
			try
			{
				Plugins.Run(view.RefreshTask());
			}
			finally
			{
				events.StatusesRetrieved -= count;
			}
			Assert.Equal(0, raised);
			Assert.Equal(text, Plugins.Shown(view)[0]);
		}

		/// <summary>
		/// @Replies show only statuses that mention the user, Your Tweets only the user's own.
		/// </summary>
		[Theory]
		[InlineData("MentionsTask", "MentionsFormControl", "carol", "singsong", "@alice ", "carol", "singsong")]
		[InlineData("CurrentUserTimelineTask", "CurrentUserTimelineFormControl", "alice", "wonderland", "", "bob", "builder42")]
		public void ViewShowsOnlyItsOwnKindOfStatus(string task, string view, string user, string password, string prefix, string otherUser, string otherPassword)
		{
			string shown = Post(user, password, prefix + "Shown " + Guid.NewGuid());
			string other = Post(otherUser, otherPassword, "Not shown " + Guid.NewGuid());

			List<string> list = Preloaded(task, view);
			Assert.Contains(shown, list);
			Assert.DoesNotContain(other, list);
		}

		/// <summary>
		/// The senders and recipients are stored with their time zones.
		/// </summary>
		[Fact]
		public void DirectMessagesShowReceivedAndSentAndTheOptionsMenuSwitchesBetweenThem()
		{
			string received = Message("bob", "builder42", "alice", "To alice " + Guid.NewGuid());
			string sent = Message("alice", "wonderland", "carol", "From alice " + Guid.NewGuid());
			Plugins.Run(Task("ReceivedDirectMessagesTask"));
			Plugins.Run(Task("SendDirectMessagesTask"));
			// Users 15002 and 15003, the sender and the recipient here, have their time zones
			// stored by the two tasks.
			Assert.Equal(new[] { "London", "Paris" }, new[] { TimeZoneOf(15002), TimeZoneOf(15003) });

			IFormControl view = Plugins.Preloaded(Plugins.View(kBasic + "DirectMessagesFormControl"));
			Assert.Contains(received, Plugins.Shown(view, "ucReceivedDMs"));
			Assert.Contains(sent, Plugins.Shown(view, "ucSentDMs"));
			Assert.DoesNotContain(sent, Plugins.Shown(view, "ucReceivedDMs"));

			Assert.Equal("Received DMs", view.DisplayName);
			// The options come from the right soft key; clicking "Sent" switches the view, and the
			// refresh after it must fill the sent list.
			foreach (System.Windows.Forms.MenuItem item in view.RightSoftKeyMenuItems())
			{
				if (item.Text == "Sent")
				{
					item.PerformClick();
				}
			}
			Assert.Equal("Sent DMs", view.DisplayName);
			string next = Message("alice", "wonderland", "bob", "Refreshed " + Guid.NewGuid());
			Plugins.Run(view.RefreshTask());
			Assert.Contains(next, Plugins.Shown(view, "ucSentDMs"));
		}

		/// <summary>
		/// Messages that make Received DMs overflow, though they fit by themselves, are laid out
		/// beside the scroll bar: measuring every item again at that width changes nothing.
		/// </summary>
		[Fact]
		public void ReceivedMessagesThatMakeTheListOverflowAreLaidOutBesideTheScrollBar()
		{
			// Messages received so far are stored before the view is made; the view is not
			// preloaded, so its list holds only what the two refreshes below add: 3 + 2 = 5 items.
			Plugins.Run(Task("ReceivedDirectMessagesTask"));
			IFormControl view = Plugins.View(kBasic + "DirectMessagesFormControl");
			StatusListBox list = (StatusListBox)view.UserControl.Controls["ucReceivedDMs"];
			string[][] refreshes = { new[] { "Ladder?", "Saturday then.", "Ten is fine." }, new[] {
				"Bring the ladder back on Saturday, with the long brush, the blue bucket and the two folding chairs we had for the quiz night",
				"And if there is room in the car, the old shed door, the box of nails, a tin of green paint and whatever is left of the cake" } };
			foreach (string[] messages in refreshes)
			{
				// Three short messages first, then two long ones; each batch is stored and raised
				// by its own task run.
				Array.ForEach(messages, text => Message("bob", "builder42", "alice", text));
				Plugins.Run(Task("ReceivedDirectMessagesTask"));
			}
			int height = 0, measured = 0;
			// Run on the UI thread, which owns the list: the height before and after measuring
			// every item again must match.
			Plugins.OnUIThread(() => { height = list.RequiredHeight(); list.ForceReflowItems(); measured = list.RequiredHeight(); });
			Assert.Equal(5, list.CountItems());
			// The list is taller than its client area, so it overflows and shows a scroll bar.
			Assert.True(height > list.ClientSize.Height, height.ToString());
			Assert.Equal(measured, height);
		}

		/// <summary>
		/// Create, Exists, Destroy, Exists, BulkCreate, Exists; the last Destroy removes the row so
		/// the shared database is left without it.
		/// </summary>
		private static void SeesWhatItStores<T>(IRelationshipManager<T> manager, T item)
		{
			manager.Create(item);
			Assert.True(manager.Exists(item));
			manager.Destroy(item);
			Assert.False(manager.Exists(item));
			manager.BulkCreate(new[] { item });
			Assert.True(manager.Exists(item));
			manager.Destroy(item);
		}

		/// <summary>
		/// The Timeline task's manager and the friends manager, as the tasks make them, with their rows
		/// preloaded.
		/// </summary>
		[Fact]
		public void PreloadedManagersSeeWhatTheyStoreAndRemove()
		{
			IDatabaseFactory database = fProgram.Resolver.Resolve<IDatabaseFactory>();
			SeesWhatItStores<IStatus>(RelationshipFactory.FriendTimeLineStatusManager(database, 40),
				new Twaddle.Common.Twitter.Types.Status { id = 99100001 });
			SeesWhatItStores<IUser>(RelationshipFactory.FriendManager(database, true),
				new Twaddle.Common.Twitter.Types.User { id = 99100002 });
		}

		/// <summary>
		/// The friends are stored with their time zones.
		/// </summary>
		[Fact]
		public void FriendsShowTheLastStatusOfEachFollowedUser()
		{
			string older = Post("bob", "builder42", "Older " + Guid.NewGuid());
			string last = Post("bob", "builder42", "Latest " + Guid.NewGuid());

			// Both posts are by the same user; only the later is shown, as the friends view holds
			// one status for each followed user.
			List<string> shown = Preloaded("FriendsTask", "FriendsFormControl");
			Assert.Contains(last, shown);
			Assert.DoesNotContain(older, shown);
			Assert.Equal("Paris", TimeZoneOf(15003));
		}

		[Fact]
		public void RetweetsToMeShowRetweetsByFollowedUsers()
		{
			List<string> shown = Preloaded("RetweetsToMe", "RetweetsFormControl");
			Assert.Contains("RT @alice: Reading about OAuth signatures on the train", shown);
			Assert.Contains("RT @bob: Finished the shed roof at last http://example.org/shed", shown);
		}

		[Fact]
		public void ViewsShowAsManyItemsAsStatusesToDisplay()
		{
			string last = Newest("bob", "builder42", "Last " + Guid.NewGuid());
			Plugins.Run(Task("HomeTimelineTask"));
			// Set after the task ran and before the view is made, so its preload reads 1; the
			// finally puts 20 back for later tests.
			AppSettings.Set("StatusesToDisplay", 1);
			try
			{
				Assert.Equal(new[] { last }, Plugins.Shown(Plugins.Preloaded(Plugins.View(kBasic + "HomeTimelineFormControl"))));
			}
			finally
			{
				AppSettings.Set("StatusesToDisplay", 20);
			}
		}

		[Fact]
		public void PeriodicTaskRunsOnTheQueueAndIsDueAgainAfterItsInterval()
		{
			// The interval key is per plugin; it is set to 5, and Get falls back to 15 only when
			// the key holds nothing.
			string key = Twaddle.UI.Constants.Settings.Plugins.Task.IntervalKey(Plugins.Info<ITaskPlugin>(kBasic + "MentionsTask"));
			AppSettings.Set(key, 5);
			AsyncTask task = new AsyncTask(key, Task("MentionsTask"), AppSettings.Get<int>(key, 15));
			// A freshly made task is not yet due.
			Assert.False(new AsyncTaskReadyFinder().Match(task));

			string mention = Post("carol", "singsong", "@alice Periodic " + Guid.NewGuid());
			// Perform starts the task, Wait blocks until it has finished, and Drain lets its event
			// reach the listeners before the view is made.
			task.Perform();
			task.Wait();
			Plugins.Drain();
			Assert.Contains(mention, Plugins.Shown(Plugins.Preloaded(Plugins.View(kBasic + "MentionsFormControl"))));

			task.Reschedule();
			// Reschedule sets NextUpdate about 5 minutes after it runs; the bounds are read after
			// that, so the value falls between 4.9 and 5 minutes from then.
			Assert.InRange(task.NextUpdate, DateTime.Now.AddMinutes(4.9), DateTime.Now.AddMinutes(5));
		}
	}
}
