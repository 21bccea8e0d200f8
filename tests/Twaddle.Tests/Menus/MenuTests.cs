using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Twaddle.Common.Twitter.Types;
using Twaddle.Common.UI;
using Twaddle.Common.UI.MessageBox;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Tests.Support;
using Twaddle.UI.Controls;
using Twaddle.UI.Controls.Settings;
using Twaddle.UI.MiniDI;
using Twaddle.UI.Utilities;
using Xunit;
using static Twaddle.Tests.Configuration.SettingsForm;

namespace Twaddle.Tests.Menus
{
	/// <summary>
	/// The item menus as MenuItemFactory builds them, and their entries chosen as a user chooses
	/// them, against the stand-in server.
	/// </summary>
	[Collection("Program")]
	public class MenuTests
	{
		/// <summary>
		/// Prefix of the Basic menu plug-in type names; Choose and Locate append a class name, as
		/// in kMenu + "FollowUserMenuPlugin".
		/// </summary>
		private const string kMenu = "Twaddle.Plugin.Basic.Menu.";
		private const string kApi = "http://api.twitter.com/1/";

		/// <summary>
		/// Answers each confirmation as told and keeps the titles asked.
		/// </summary>
		private class Answers : IMessageBox
		{
			/// <summary>
			/// Returned from every Show whatever the buttons are, so one Choose answers each of its
			/// questions alike.
			/// </summary>
			public string Answer;
			/// <summary>
			/// Kept in the order asked; Choose returns it so a test can tell which question was
			/// put, such as "Follow User?" against "Unfollow User?".
			/// </summary>
			public List<string> Titles = new List<string>();

			public string Show(string title, string content, params IMessageBoxButton[] buttons)
			{
				Titles.Add(title);
				return Answer;
			}

			public void Dispose()
			{
			}
		}

		private ProgramFixture fProgram;

		public MenuTests(ProgramFixture program)
		{
			fProgram = program;
		}

		private IStatus Post(string user, string password, string text, params string[] parameters)
		{
			// "status" and the text lead, so the whole array alternates names and values. Passing
			// "in_reply_to_status_id", id as parameters makes the post a reply.
			List<string> all = new List<string> { "status", text };
			all.AddRange(parameters);
			return Parse<IStatus>(fProgram.RequestAs(user, password, HTTPVerb.POST, kApi + "statuses/update.xml", all.ToArray()));
		}

		private IDirectMessage Message(string user, string password, string to, string text)
		{
			return Parse<IDirectMessage>(fProgram.RequestAs(user, password, HTTPVerb.POST, kApi + "direct_messages/new.xml", "screen_name", to, "text", text));
		}

		private static T Parse<T>(string xml) where T : class
		{
			// The deserialiser is disposed after its one use.
			using (IXmlDeserialiser<T> reader = XmlSerialiserFactory.Get<T>())
				return reader.Deserialise(xml);
		}

		/// <summary>
		/// Whether the stand-in server answers a GET as alice without an error.
		/// </summary>
		private bool Found(string url, params string[] parameters)
		{
			// Any WebException counts as not found. This covers a deleted status's show and a
			// blocks/exists check for a user who is not blocked.
			try
			{
				fProgram.RequestAs("alice", "wonderland", HTTPVerb.GET, url, parameters);
				return true;
			}
			catch (WebException)
			{
				return false;
			}
		}

		private bool Follows(string user)
		{
			// The reply describes both sides of the friendship.
			string xml = fProgram.RequestAs("alice", "wonderland", HTTPVerb.GET, kApi + "friendships/show.xml", "target_screen_name", user);
			// Cutting at "</source>" keeps only alice's side, so the flag read is whether alice
			// follows the user, not the reverse.
			return xml.Substring(0, xml.IndexOf("</source>")).Contains("<following>true</following>");
		}

		private static List<string> Texts(ICollection<MenuItem> items)
		{
			// A null menu gives an empty list, and "-" separators are dropped.
			List<string> texts = new List<string>();
			foreach (MenuItem item in items ?? new MenuItem[0])
			{
				if (item.Text != "-")
				{
					texts.Add(item.Text);
				}
			}
			// The ordinal sort makes comparisons independent of menu order. For example, "Reply
			// All..." sorts before "Reply..." because ' ' (32) is below '.' (46).
			texts.Sort(StringComparer.Ordinal);
			return texts;
		}

		/// <summary>
		/// Takes the first item whose text matches exactly. A missing entry throws
		/// ArgumentException carrying the text, so the test fails naming it.
		/// </summary>
		private static MenuItem Entry(ICollection<MenuItem> items, string text)
		{
			foreach (MenuItem item in items)
			{
				if (item.Text == text)
				{
					return item;
				}
			}
			throw new ArgumentException(text);
		}

		private static IMenuItemFactory Factory
		{
			get { return Container.Resolver.Resolve<IMenuItemFactory>(); }
		}

		/// <summary>
		/// Chooses an entry from a menu plug-in made as MenuItemFactory makes it, whose
		/// confirmations get the given answer; returns once the work it queued has run.
		/// </summary>
		private static List<string> Choose(string plugin, Func<IMenuPlugin, ICollection<IMenuItemInfo>> items, string text, string answer)
		{
			Twaddle.UI.Utilities.Plugin info = Plugins.Info<IMenuPlugin>(kMenu + plugin);
			IMenuPlugin menu = info.CreateInstance<IMenuPlugin>();
			// Filled by ResolverFor through the ref, and used below to replace the plug-in's
			// message box.
			IDependencyInjector injector = null;
			menu.Init(Container.ResolverFor(info, menu, ref injector));
			Answers answers = new Answers { Answer = answer };
			// Injected after Init and before the click, so the box is in place when the chosen
			// entry asks its question.
			injector.Inject<IMessageBox>(new DelegateBuilder<IMessageBox>((resolver, name) => answers));

			List<MenuItem> entries = new List<MenuItem>();
			foreach (IMenuItemInfo entry in items(menu))
			{
				entries.Add(entry.MenuItem);
			}
			Entry(entries, text).PerformClick();
			Plugins.Drain();
			Plugins.Drain();
			return answers.Titles;
		}

		[Fact]
		public void EachPluginOffersItsEntriesForAnOwnAndAnotherUsersStatus()
		{
			// The Guid makes each run's text differ from statuses posted by earlier runs on the
			// shared server.
			IStatus own = Post("alice", "wonderland", "Own @carol http://example.org/own " + Guid.NewGuid());
			IStatus other = Post("bob", "builder42", "@alice http://example.org/other " + Guid.NewGuid(), "in_reply_to_status_id", own.Id.ToString());

			// An own status gets Delete but no Block, Report or Send Message entries. The @carol
			// mention adds Follow / Unfollow carol, and the link adds Open and Copy entries for
			// it.
			Assert.Equal(new[] { "Copy", "Copy http://example.org/own", "Delete", "Follow / Unfollow carol...",
				"Open http://example.org/own", "Reply All...", "Reply..." }, Texts(Factory.Items(MenuLocation.Both, own)));
			// bob's reply adds entries aimed at bob and View Conversation.
			Assert.Equal(new[] { "Block / Unblock bob...", "Copy", "Copy http://example.org/other", "Follow / Unfollow bob...",
				"Open http://example.org/other", "Reply All...", "Reply...", "Report bob for spam...", "Send Message...",
				"View Conversation..." }, Texts(Factory.Items(MenuLocation.Both, other)));
		}

		/// <summary>
		/// Under Mono a press that ends the menu bar's tracking goes to the first child of the main
		/// form whose bounds hold it, shown or hidden. Once a view is chosen on the icon bar, or
		/// Sent or Received in direct messages, a press where the view's floating name is reaches
		/// the name while it shows, and the list shown once it has gone.
		/// </summary>
		[Fact]
		public void APressThatEndsTheMenuBarsTrackingReachesTheListShown()
		{
			Twaddle.UI.TwaddleForm form = fProgram.Form;
			IconBar bar = Find<IconBar>(form, "ucIconBar");
			Control label = Find<FloatingLabel>(form, "ucFloatingLabel");
			BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
			List<string> missed = new List<string>();
			// Calls the form's non-public GetRealChildAtPoint with the floating label's centre in
			// screen coordinates, giving the child that such a press reaches.
			Func<Control> pressed = () => (Control)typeof(Control).GetMethod("GetRealChildAtPoint", hidden).Invoke(form,
				new object[] { label.Parent.PointToScreen(new Point(label.Left + label.Width / 2, label.Top + label.Height / 2)) });
			// Failures go into missed rather than asserting at once, so one run reports every view
			// that misses.
			Action<IFormControl> press = view =>
			{
				Control name = pressed();
				// Checked only while the label shows; a press on one of its children also counts
				// as reaching it.
				if (label.Visible && name != label && !label.Contains(name))
				{
					missed.Add(view.DisplayName + " behind its name");
				}
				// Invokes the form's hide-label timer handler, so the name goes as it would when
				// that timer fires.
				typeof(Twaddle.UI.TwaddleForm).GetMethod("fHideLabelTimer_Tick", hidden).Invoke(form, new object[] { null, EventArgs.Empty });
				Control list = pressed();
				if (!(list is StatusListBox && list.Visible && list.Parent == view.UserControl))
				{
					missed.Add(view.DisplayName);
				}
			};
			// The views are switched and inspected on the UI thread, which owns the form's
			// controls.
			Plugins.OnUIThread(() =>
			{
				for (int i = 0; i < bar.CountItems(); i++)
				{
					// Icon bar items that are not RelatedIconBarItem<IFormControl> are skipped.
					RelatedIconBarItem<IFormControl> item = bar.ItemAt(i) as RelatedIconBarItem<IFormControl>;
					if (item != null)
					{
						// Calls the form's own selection handler, as a user's choice on the icon
						// bar would.
						typeof(Twaddle.UI.TwaddleForm).GetMethod("ucIconBar_SelectedItemChanged", hidden).Invoke(form, new object[] { bar, item });
						press(item.Tag);
						ICollection<MenuItem> options = item.Tag.RightSoftKeyMenuItems();
						// Only a view whose Options offers Sent has it pressed again under Sent
						// and under Received.
						if (Texts(options).Contains("Sent"))
						{
							Entry(options, "Sent").PerformClick();
							press(item.Tag);
							Entry(options, "Received").PerformClick();
							press(item.Tag);
						}
					}
				}
			});
			Assert.Empty(missed);
		}

		/// <summary>
		/// The views the task filled, as the main form's views are after a refresh.
		/// </summary>
		private static IFormControl Refreshed(string task, string view)
		{
			// Runs the named Basic task, then returns the named view as Preloaded gives it.
			Plugins.Run(Plugins.TaskPlugin("Twaddle.Plugin.Basic." + task).InstantiateTask());
			return Plugins.Preloaded(Plugins.View("Twaddle.Plugin.Basic." + view));
		}

		private static long Rows(string table, string column, long id)
		{
			// The table and column are spliced into the SQL; only the id is passed as a parameter.
			return Twaddle.UI.Database.ExecuteScalar<long>("select count(*) from " + table + " where " + column + " = @Id",
				new Twaddle.UI.Database.QueryParameter("@Id", id, DbType.Int64));
		}

		[Fact]
		public void DeleteRemovesOwnStatusAndOwnDirectMessageFromTheServerTheViewsAndTheDatabase()
		{
			IStatus status = Post("alice", "wonderland", "Delete me " + Guid.NewGuid());
			IStatus kept = Post("alice", "wonderland", "Keep me " + Guid.NewGuid());
			IDirectMessage sent = Message("alice", "wonderland", "bob", "Delete me " + Guid.NewGuid());
			IDirectMessage received = Message("bob", "builder42", "alice", "Keep me " + Guid.NewGuid());
			// A received message offers no Delete; only the sent one is deleted below.
			Assert.DoesNotContain("Delete", Texts(Factory.Items(MenuLocation.Both, received)));
			IFormControl[] views = { Refreshed("CurrentUserTimelineTask", "CurrentUserTimelineFormControl"), Refreshed("HomeTimelineTask", "HomeTimelineFormControl") };
			IFormControl messages = Refreshed("SendDirectMessagesTask", "DirectMessagesFormControl");
			Assert.All(views, view => Assert.Contains(status.Text, Plugins.Shown(view)));
			Assert.Contains(sent.Text, Plugins.Shown(messages, "ucSentDMs"));

			Entry(Factory.Items(MenuLocation.Context, status), "Delete").PerformClick();
			Entry(Factory.Items(MenuLocation.Context, sent), "Delete").PerformClick();
			// Waits until the sent message and the status are gone from every view, since the
			// deletes complete asynchronously.
			Plugins.WaitFor(() => !Plugins.Shown(messages, "ucSentDMs").Contains(sent.Text) &&
				Array.TrueForAll(views, view => !Plugins.Shown(view).Contains(status.Text)));

			Assert.False(Found(kApi + "statuses/show/" + status.Id + ".xml"));
			Assert.DoesNotContain("<id>" + sent.Id + "</id>", fProgram.RequestAs("alice", "wonderland", HTTPVerb.GET, kApi + "direct_messages/sent.xml"));
			Assert.All(views, view => Assert.Contains(kept.Text, Plugins.Shown(view)));
			// The counts cannot be negative, so a sum of 0 means no row is left in any of the
			// three tables.
			Assert.Equal(0, Rows("CurrentUserTimeLineStatus", "StatusId", status.Id) + Rows("FriendTimeLineStatus", "StatusId", status.Id) + Rows("DirectMessage", "Id", sent.Id));
		}

		[Fact]
		public void FollowAsksFollowOrUnfollowAndNoChangesNothing()
		{
			// A seeded status whose author, as the entry text shows, is dave.
			IStatus status = Parse<IStatus>(fProgram.RequestAs("alice", "wonderland", HTTPVerb.GET, kApi + "statuses/show/1005.xml"));
			string entry = "Follow / Unfollow dave...";
			Assert.False(Follows("dave"));

			// With dave not followed, the question is "Follow User?", and "No" leaves the
			// friendship as it was.
			Assert.Equal(new[] { "Follow User?" }, Choose("FollowUserMenuPlugin", m => m.Items(status), entry, "No"));
			Assert.False(Follows("dave"));
			Choose("FollowUserMenuPlugin", m => m.Items(status), entry, "Yes");
			Assert.True(Follows("dave"));
			// Now that dave is followed, the same entry asks "Unfollow User?", and "Yes" ends the
			// test as it began.
			Assert.Equal(new[] { "Unfollow User?" }, Choose("FollowUserMenuPlugin", m => m.Items(status), entry, "Yes"));
			Assert.False(Follows("dave"));
		}

		/// <summary>
		/// dave starts blocked (the seed data) and ends so.
		/// </summary>
		[Fact]
		public void UnblockAndReportForSpamChangeTheBlockOnTheServer()
		{
			IStatus status = Parse<IStatus>(fProgram.RequestAs("alice", "wonderland", HTTPVerb.GET, kApi + "statuses/show/1005.xml"));
			string blocks = kApi + "blocks/exists.xml";
			// The block is checked by user id from the seed data.
			Assert.True(Found(blocks, "user_id", "15004"));

			Assert.Equal(new[] { "Block User?" }, Choose("BlockUserMenuPlugin", m => m.Items(status), "Block / Unblock dave...", "No"));
			Assert.True(Found(blocks, "user_id", "15004"));
			Choose("BlockUserMenuPlugin", m => m.Items(status), "Block / Unblock dave...", "Yes");
			Assert.False(Found(blocks, "user_id", "15004"));

			Assert.Equal(new[] { "Report Spam" }, Choose("ReportSpamMenuPlugin", m => m.Items(status), "Report dave for spam...", "No"));
			Assert.False(Found(blocks, "user_id", "15004"));
			// Reporting for spam with "Yes" blocks again, so the seed data's block is restored.
			Choose("ReportSpamMenuPlugin", m => m.Items(status), "Report dave for spam...", "Yes");
			Assert.True(Found(blocks, "user_id", "15004"));
		}

		/// <summary>
		/// Opens the status's conversation from its menu and gives the texts and depths shown once
		/// the walk has shown count items, the last count - 1 deep (at once for a count of 1).
		/// </summary>
		private static List<string> Conversation(IStatus reply, int count = 2)
		{
			List<string> shown = new List<string>();
			// A conversation still open after this end is closed with nothing recorded, so the
			// caller's comparison then fails.
			DateTime end = DateTime.Now.AddSeconds(20);
			using (Timer timer = new Timer())
			{
				// Windows Forms timers tick on the thread that started them, which is why Start is
				// posted to the UI thread below.
				timer.Interval = 100;
				timer.Tick += delegate
				{
					foreach (Form form in Application.OpenForms)
					{
						ConversationForm conversation = form as ConversationForm;
						// The conversation form's first control is taken to be its StatusListBox.
						StatusListBox list = conversation == null ? null : (StatusListBox)conversation.Controls[0];
						if (list != null && DateTime.Now > end)
						{
							conversation.Close();
						}
						else if (list != null && list.CountItems() == count && ((StatusListControlItem)list.ItemAt(count - 1)).Depth == count - 1)
						{
							timer.Stop();
							for (int i = 0; i < list.CountItems(); ++i)
							{
								StatusListControlItem item = (StatusListControlItem)list.ItemAt(i);
								// Recorded as "depth text", such as "0 Parent …".
								shown.Add(item.Depth + " " + item.Text);
							}
							conversation.Close();
							return;
						}
					}
				};
				Plugins.OnUIThread(timer.Start);
				Entry(Factory.Items(MenuLocation.Context, reply), "View Conversation...").PerformClick();
			}
			return shown;
		}

		/// <summary>
		/// The parent is on the server only: the conversation fetches it, stores it and shows it
		/// above the reply; opened again, the parent comes from the status cache.
		/// </summary>
		[Fact]
		public void ViewConversationShowsTheThreadFetchingAParentTheDatabaseLacks()
		{
			IStatus parent = Post("bob", "builder42", "Parent " + Guid.NewGuid());
			IStatus reply = Post("carol", "singsong", "@bob Reply " + Guid.NewGuid(), "in_reply_to_status_id", parent.Id.ToString());
			Func<long> count = () => Twaddle.UI.Database.ExecuteScalar<long>("select count(*) from Status where Id = @Id",
				new Twaddle.UI.Database.QueryParameter("@Id", parent.Id, DbType.Int64));
			// The parent is not in the database before the first walk.
			Assert.Equal(0L, count());

			Assert.Equal(new[] { "0 " + parent.Text, "1 " + reply.Text }, Conversation(reply));
			// After the first walk, the fetched parent is stored once.
			Assert.Equal(1L, count());
			Assert.Equal(new[] { "0 " + parent.Text, "1 " + reply.Text }, Conversation(reply));
		}

		/// <summary>
		/// Opened at the first reply of a stored thread, each status a reply to the one before, the
		/// conversation walks up to the top and down the replies, each a step deeper than the last.
		/// </summary>
		[Fact]
		public void ViewConversationShowsAStoredThreadOfRepliesEachAStepDeeper()
		{
			List<IStatus> thread = new List<IStatus> { Post("bob", "builder42", "Thread " + Guid.NewGuid()) };
			// Builds 17 statuses: a top and 16 replies, each in reply to the one before.
			for (int i = 1; i < 17; ++i)
			{
				thread.Add(Post("bob", "builder42", "Reply " + i + " " + Guid.NewGuid(), "in_reply_to_status_id", thread[i - 1].Id.ToString()));
			}
			// Stores the thread so the walk finds every status in the database.
			Twaddle.Common.Repository.RepositoryFactory.StatusRespository(Container.Resolver.Resolve<IDatabaseFactory>()).UpdateStatusList(thread);

			// IndexOf gives each status its depth, from "0 Thread …" to "16 Reply 16 …". The walk
			// starts at thread[1], not at the top.
			Assert.Equal(thread.ConvertAll(status => thread.IndexOf(status) + " " + status.Text), Conversation(thread[1], thread.Count));
		}

		/// <summary>
		/// Closed while its walk still waits on the queue, the conversation leaves the queue running
		/// the work queued after it.
		/// </summary>
		[Fact]
		public void AConversationClosedBeforeItsWalkRunsLeavesTheQueueRunning()
		{
			IStatus parent = Post("bob", "builder42", "Parent " + Guid.NewGuid());
			IStatus reply = Post("carol", "singsong", "@bob Reply " + Guid.NewGuid(), "in_reply_to_status_id", parent.Id.ToString());
			using (System.Threading.ManualResetEvent held = new System.Threading.ManualResetEvent(false))
			{
				// This command blocks the queue until held is set, so the conversation's walk
				// cannot run before the form is closed.
				Container.Resolver.Resolve<ICommandQueue>().Queue(new BackgroundDelegateCommand<int>(() => held.WaitOne()));
				// With the walk stalled, only the reply shows, at depth 0, and the count of 1
				// closes the form at once.
				Assert.Equal(new[] { "0 " + reply.Text }, Conversation(reply, 1));
				held.Set();
			}
			// Draining after the release checks that the queue still runs the work behind the
			// closed conversation.
			Plugins.Drain();
		}

		[Fact]
		public void CopyPutsTheTextTheRetweetedTextAMessageAndEachLinkOnTheClipboard()
		{
			IStatus status = Post("bob", "builder42", "Copy me http://example.org/a and http://example.org/b " + Guid.NewGuid());
			IStatus retweet = Parse<IStatus>(fProgram.RequestAs("alice", "wonderland", HTTPVerb.GET, kApi + "statuses/show/1007.xml"));
			IDirectMessage message = Message("bob", "builder42", "alice", "Copy this " + Guid.NewGuid());

			Entry(Factory.Items(MenuLocation.Context, status), "Copy").PerformClick();
			Assert.Equal(status.Text, Clipboard.GetText());
			Entry(Factory.Items(MenuLocation.Context, retweet), "Copy").PerformClick();
			// For a retweet, Copy takes the retweeted status's text.
			Assert.Equal(retweet.RetweetedStatus.Text, Clipboard.GetText());
			Entry(Factory.Items(MenuLocation.Context, message), "Copy").PerformClick();
			Assert.Equal(message.Text, Clipboard.GetText());

			List<string> texts = Texts(Factory.Items(MenuLocation.Context, status));
			Assert.Contains("Open http://example.org/a", texts);
			Assert.Contains("Open http://example.org/b", texts);
			Entry(Factory.Items(MenuLocation.Context, status), "Copy http://example.org/b").PerformClick();
			Assert.Equal("http://example.org/b", Clipboard.GetText());
		}

		/// <summary>
		/// The location chosen on the plug-in's configuration page decides which of the view's two
		/// menus, held item or Options, offers the entry.
		/// </summary>
		[Fact]
		public void MenuLocationMovesAnEntryBetweenTheItemMenuAndOptions()
		{
			Post("bob", "builder42", "Placed " + Guid.NewGuid());
			IFormControl view = Plugins.View("Twaddle.Plugin.Basic.HomeTimelineFormControl");
			Plugins.Run(view.RefreshTask());
			StatusListBox list = (StatusListBox)view.UserControl.Controls[0];
			// Selects the first item so Generate has an item to build the held-item menu for.
			list.SelectedItem = list.ItemAt(0);

			// The first assertions show Context in force; the finally block puts Context back for
			// the other tests sharing the fixture.
			try
			{
				Assert.Contains("Copy", Texts(list.MenuCreator.Generate(list, list.SelectedItem)));
				Assert.DoesNotContain("Copy", Texts(view.RightSoftKeyMenuItems()));

				Locate("ClipboardMenuPlugin", 1);
				Assert.DoesNotContain("Copy", Texts(list.MenuCreator.Generate(list, list.SelectedItem)));
				Assert.Contains("Copy", Texts(view.RightSoftKeyMenuItems()));

				Locate("ClipboardMenuPlugin", 2);
				Assert.Contains("Copy", Texts(list.MenuCreator.Generate(list, list.SelectedItem)));
				Assert.Contains("Copy", Texts(view.RightSoftKeyMenuItems()));
			}
			finally
			{
				Locate("ClipboardMenuPlugin", 0);
			}
		}

		/// <summary>
		/// Held on an item whose friend is not stored, the Friends list's menu is empty.
		/// </summary>
		[Fact]
		public void FriendsMenuForAnItemWhoseUserIsNotStoredIsEmpty()
		{
			IFormControl view = Refreshed("FriendsTask", "FriendsFormControl");
			StatusListBox list = (StatusListBox)view.UserControl.Controls[0];
			// An item for a user who is not stored, tagged with id 0.
			StatusListControlItem item = new StatusListControlItem(list, null, null, 0, "nobody", "Not stored", DateTime.Now) { Tag = new StatusListControlItemInfo(0, DateTime.Now) };
			Assert.Empty(list.MenuCreator.Generate(list, item));
		}

		/// <summary>
		/// Picks Context (0), Soft Key (1) or Both (2) on the plug-in's configuration page and saves.
		/// </summary>
		private static void Locate(string plugin, int choice)
		{
			Twaddle.UI.Utilities.Plugin info = Plugins.Info<IMenuPlugin>(kMenu + plugin);
			IAppSettings settings = Container.Resolver.Resolve<IAppSettings>();
			using (MenuConfigurationWrapper page = new MenuConfigurationWrapper(info, info.CreateInstance<IMenuPlugin>(), null, settings))
			{
				// Every ComboBox on the page gets the same index before Save writes the settings.
				foreach (Control control in page.Controls)
				{
					if (control is ComboBox)
					{
						((ComboBox)control).SelectedIndex = choice;
					}
				}
				page.Save(settings);
			}
		}

		/// <summary>
		/// Holds what a user types, as the text box would: each key goes to the control's handler
		/// first and is inserted only if the handler leaves it.
		/// </summary>
		private class Typing : BaseUpdateControl
		{
			public Typing(IDependencyResolver resolver) : base(resolver)
			{
			}

			/// <summary>
			/// Exposes the base control's txtContent, which this subclass can reach.
			/// </summary>
			public TextBox Box
			{
				get { return txtContent; }
			}

			public void Type(string keys)
			{
				// The protected OnKeyPress is called by reflection, so the control's key handler
				// sees each key first.
				MethodInfo press = typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
				foreach (char key in keys)
				{
					KeyPressEventArgs args = new KeyPressEventArgs(key);
					press.Invoke(txtContent, new object[] { args });
					if (!args.Handled)
					{
						// An unhandled key replaces the selection and leaves the caret just after
						// it, as typing into a text box does.
						int at = txtContent.SelectionStart;
						txtContent.Text = txtContent.Text.Remove(at, txtContent.SelectionLength).Insert(at, key.ToString());
						txtContent.SelectionStart = at + 1;
					}
				}
			}
		}

		[Fact]
		public void AtCompletesTheKnownScreenNames()
		{
			List<IStatus> known = new List<IStatus>();
			foreach (string id in new[] { "1001", "1002", "1003" })
			{
				known.Add(Parse<IStatus>(fProgram.RequestAs("alice", "wonderland", HTTPVerb.GET, kApi + "statuses/show/" + id + ".xml")));
			}
			// Stores three seeded statuses so their authors' screen names are known to the
			// completion.
			Twaddle.Common.Repository.RepositoryFactory.StatusRespository(Container.Resolver.Resolve<IDatabaseFactory>()).UpdateStatusList(known);

			using (Typing compose = new Typing(Container.Resolver))
			{
				// Lets work queued while the control was made run before the first key.
				Plugins.Drain();
				compose.Type("Hi @");
				Assert.Equal("Hi @alice", compose.Box.Text);
				Assert.Equal("alice", compose.Box.SelectedText);
				// The typed "b" replaces the selected completion, and the match narrows to bob
				// with "ob" selected.
				compose.Type("b");
				Assert.Equal("Hi @bob", compose.Box.Text);
				Assert.Equal("ob", compose.Box.SelectedText);
				// "Ca" completes to carol, so the match ignores case.
				compose.Type(" and @Ca");
				Assert.Equal("Hi @bob and @carol", compose.Box.Text);
				compose.Type("!");
				Assert.Equal("Hi @bob and @carol!", compose.Box.Text);
			}
		}

		/// <summary>
		/// The message box as plug-ins show it: a tap on a button closes it with that button's id.
		/// </summary>
		[Fact]
		public void MessageBoxAnswersWithTheButtonTapped()
		{
			IMessageBoxButton yes = new StringButton("Yes", new Font(FontFamily.GenericSerif, 10, FontStyle.Bold), "Yes");
			IMessageBoxButton no = new StringButton("No", new Font(FontFamily.GenericSerif, 10, FontStyle.Regular), "No");
			using (Timer timer = new Timer())
			{
				timer.Interval = 100;
				timer.Tick += delegate
				{
					foreach (Form form in Application.OpenForms)
					{
						if (form is Twaddle.UI.MessageBox.Form && form.Visible)
						{
							timer.Stop();
							// The form is refreshed before no.Bounds is read.
							form.Refresh();
							// The centre of the No button, for example X 10 and Width 60 give 40.
							Point centre = new Point(no.Bounds.X + no.Bounds.Width / 2, no.Bounds.Y + no.Bounds.Height / 2);
							MouseEventArgs tap = new MouseEventArgs(MouseButtons.Left, 1, centre.X, centre.Y, 0);
							typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { tap });
							// A press and release at the same point make a tap, and Show is
							// expected to return that button's id, "No".
							typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { tap });
							return;
						}
					}
				};
				Plugins.OnUIThread(timer.Start);
				using (IMessageBox box = Container.Resolver.Resolve<IMessageBox>())
				{
					Assert.Equal("No", box.Show("Follow User?", "Are you sure you wish to follow dave?", yes, no));
				}
			}
		}
	}
}
