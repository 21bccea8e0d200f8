/*
 * Tests posting from end to end. Compose forms are opened through the program's resolver or
 * through menu plug-in entries, typed into by Compose.Post and handed to a Queue, which adds each
 * item to PendingItemManager with its SendAt delay. PendingEvents records the pending-item events
 * by id, so a test waits for Sent or Failed, reads the server's answer and then checks the result
 * with direct requests made as other users. Some tests build processors and form controls
 * themselves through the plug-in resolver, and Drawn samples a list's pixels to check what it
 * draws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Twaddle.Common.UI;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Tests.Support;
using Twaddle.UI.Controls;
using Twaddle.UI.Controls.Settings;
using Twaddle.UI.Utilities;
using Xunit;

namespace Twaddle.Tests.Posting
{
	/// <summary>
	/// Tweets and direct messages from the compose forms through the pending queue: its
	/// processors (is.gd, TwitPic), the send to the stand-in server and the events the views show.
	/// </summary>
	[Collection("Program")]
	public class PostingTests
	{
		/// <summary>
		/// Prefix of the menu plug-in ids that Compose.Entry looks up.
		/// </summary>
		private const string kMenu = "Twaddle.Plugin.Basic.Menu.";
		private const string kTwitter = "http://api.twitter.com/1/";

		private ProgramFixture fProgram;
		/// <summary>
		/// A new Queue for each test instance, with Delay 0 unless a test sets it, so items are due
		/// at once.
		/// </summary>
		private Queue fQueue = new Queue();

		public PostingTests(ProgramFixture program)
		{
			fProgram = program;
		}

		private IStatus PostAs(string user, string password, string text)
		{
			// RequestAs posts as the given user, and the XML answer is parsed into an IStatus.
			return Compose.Parse<IStatus>(fProgram.RequestAs(user, password, HTTPVerb.POST, kTwitter + "statuses/update.xml", "status", text));
		}

		private static IPendingItemProcessorPlugin Processor(string id)
		{
			Twaddle.UI.Utilities.Plugin info = Plugins.Info<IPendingItemProcessorPlugin>(id);
			IPendingItemProcessorPlugin processor = info.CreateInstance<IPendingItemProcessorPlugin>();
			// The processor must be initialised with its resolver before PreProcess is called.
			processor.Initialise(Twaddle.UI.MiniDI.Container.ResolverFor(info, processor));
			return processor;
		}

		private static HashSet<Color> Drawn(Control list)
		{
			HashSet<Color> colours = new HashSet<Color>();
			using (Bitmap drawn = new Bitmap(list.Width, list.Height))
			{
				// DrawToBitmap runs on the UI thread, which owns the control.
				Plugins.OnUIThread(() => list.DrawToBitmap(drawn, new Rectangle(Point.Empty, list.Size)));
				// Samples every fourth pixel in both directions; for a 100-pixel width, x takes 0,
				// 4, …, 96, which is 25 columns.
				for (int x = 0; x < drawn.Width; x += 4)
					for (int y = 0; y < drawn.Height; y += 4)
						colours.Add(drawn.GetPixel(x, y));
			}
			return colours;
		}

		[Fact]
		public void PostFormTweetWaitsForItsTimeThenIsSentWithItsLinkShortened()
		{
			string text = "Post " + Guid.NewGuid() + " http://example.org/a/long/path/to/" + Guid.NewGuid();
			using (PendingEvents events = new PendingEvents())
			{
				// Two seconds, so the test can tell a send that waits for its time from one that
				// goes at once.
				fQueue.Delay = 2;
				Compose.Post(() => fProgram.Resolver.Resolve<IPostForm>().Show(), fQueue, box => box.Content = text);
				// SendAt was set by Queue.Submitted when Post was chosen.
				DateTime due = fQueue.Tweet.SendAt;

				// Status blocks until the last event for the item is Sent, then returns the
				// server's answer.
				IStatus sent = events.Status(fQueue.Tweet.Id);
				Assert.True(DateTime.Now >= due);
				// The exact sequence, so any Failed or Cancelled event, or a second Updated, would
				// fail the test.
				Assert.Equal(new[] { "Created", "Updated", "Sent" }, events.Of(fQueue.Tweet.Id));
				// The text before the link is kept, and the long link is replaced by an is.gd
				// link.
				Assert.StartsWith(text.Substring(0, text.IndexOf("http")) + "http://is.gd/", sent.Text);
				Assert.Null(sent.InReplyToStatusId);
				Assert.Equal(ProgramFixture.kUser, sent.User.ScreenName);

				// Your Tweets and the Timeline show the sent tweet with its own menu at once.
				Predicate<IStatusListControlItem> isSent = item => (item as StatusListControlItem)?.Tag?.Key == sent.Id;
				List<StatusListBox> lists = null;
				// Waits until exactly two ucTimeLine lists on the main form hold an item whose Tag
				// key is the sent status id.
				Plugins.WaitFor(() => (lists = new List<Control>(fProgram.Form.Controls.Find("ucTimeLine", true))
					.ConvertAll(c => (StatusListBox)c).FindAll(list => list.Contains(isSent))).Count == 2);
				Assert.All(lists, list =>
				{
					List<string> menu = new List<string>();
					// The menu is generated on the UI thread for the sent item, and only the entry
					// texts are kept.
					Plugins.OnUIThread(() => menu = new List<MenuItem>(list.MenuCreator.Generate(list, list.FindFirst(isSent))).ConvertAll(item => item.Text));
					Assert.Contains("Copy", menu);
					Assert.Contains("Delete", menu);
				});
			}
		}

		/// <summary>
		/// The program's message filter reports a tap on the compose box's text, and the text box
		/// still gets the tap to place the caret.
		/// </summary>
		[Fact]
		public void TapOnTheComposeTextIsReportedAndStillReachesTheTextBox()
		{
			List<object> tapped = new List<object>();
			// Starts as true, so the check below also fails if PreFilterMessage never ran.
			bool consumed = true;
			MouseEventHandler listener = (sender, e) => tapped.Add(sender);
			MouseUpDownFilter.Instance.MouseDown += listener;
			try
			{
				Compose.Post(() => fProgram.Resolver.Resolve<IPostForm>().Show(), fQueue, box =>
				{
					Control text = box.Controls["txtContent"];
					// Builds a window message addressed to the text box's handle and passes it
					// through the filter as the message loop would.
					System.Windows.Forms.Message down = System.Windows.Forms.Message.Create(text.Handle, 0x0201, IntPtr.Zero, (IntPtr)0x00050005);
					// False means the filter lets the message go on to the text box.
					consumed = MouseUpDownFilter.Instance.PreFilterMessage(ref down);
					tapped.Add(text);
					// Gives the tweet some content, so that choosing Post queues a non-empty item.
					box.Content = "Tapped " + Guid.NewGuid();
				});
			}
			finally
			{
				// Unsubscribes even if Post throws, so the listener does not see taps from later
				// tests.
				MouseUpDownFilter.Instance.MouseDown -= listener;
			}
			Assert.False(consumed);
			// tapped[0] is the sender the filter reported and tapped[1] is the text box, so both
			// must be the same control.
			Assert.Same(tapped[1], tapped[0]);
		}

		/// <summary>
		/// Coordinates go to the service with a point, also on a device whose culture writes a comma.
		/// </summary>
		[Fact]
		public void CoordinatesOfAStatusAreSentWithAPointUnderACommaCulture()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// A culture that writes 52.5 as "52,5", to show the coordinates are not formatted with
			// the thread culture.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				TokenDetails token;
				new XAuthCommand("alice", "wonderland").Perform(out token);
				IStatus status;
				// 52.5 and 13.25 are the coordinates that the geo element is checked for below.
				new StatusUpdate(fProgram.Resolver, token.Token, token.Secret, "Here " + Guid.NewGuid(), null, 52.5f, 13.25f, true).Perform(out status);
				Assert.Contains("<geo>52.5 13.25</geo>", fProgram.RequestAs("alice", "wonderland", HTTPVerb.GET, kTwitter + "statuses/show/" + status.Id + ".xml"));
			}
			finally
			{
				// Restored in finally, so later tests on this thread keep their culture.
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ReplyAndReplyAllPrefillTheMentionsCountDownTheCharactersLeftAndSendInReplyToTheStatus()
		{
			IStatus status = PostAs("bob", "builder42", "@alice @carol Replies " + Guid.NewGuid());
			string remaining = null;
			int shown = 0, required = 0;
			using (PendingEvents events = new PendingEvents())
			{
				// Opens the form through the "Reply..." entry the Reply menu plug-in gives for
				// bob's status; PerformClick is the open action.
				BaseUpdateControl box = Compose.Post(Compose.Entry(kMenu + "ReplyMenuPlugin", m => m.Items(status), "Reply...").PerformClick,
					fQueue, b =>
					{
						// Appends to the prefilled text, and reads the count label and list
						// heights while the form is still open.
						b.Content += "reply";
						remaining = b.Controls["lblRemaining"].Text;
						StatusListBox answered = (StatusListBox)b.Controls["ucListBox"];
						shown = answered.Height;
						required = answered.RequiredHeight();
					});
				// The prefill "@bob: " plus the typed "reply".
				Assert.Equal("@bob: reply", box.Content);
				// The count is read after the eleven characters of "@bob: reply" are in the box.
				Assert.Equal("129", remaining);
				Assert.True(shown > 0);
				// Under half the control's height, the answered status list gets exactly the
				// height it needs.
				Assert.Equal(required, shown);
				Assert.Equal(status.Id, events.Status(fQueue.Tweet.Id).InReplyToStatusId);

				Compose.Post(Compose.Entry(kMenu + "ReplyAllMenuPlugin", m => m.Items(status), "Reply All...").PerformClick,
					fQueue, b => b.Content += "all");
				IStatus all = events.Status(fQueue.Tweet.Id);
				// Reply All prefills "@carol @bob ", the other mention and then the author,
				// without @alice, and "all" is typed after it.
				Assert.Equal("@carol @bob all", all.Text);
				Assert.Equal(status.Id, all.InReplyToStatusId);
			}
		}

		/// <summary>
		/// Answered statuses taller than half the compose control are held to that half, the text
		/// box taking the rest, once the form shows them.
		/// </summary>
		[Fact]
		public void AnsweredStatusesTakeAtMostHalfTheComposeControl()
		{
			int half = 0, shown = 0, required = 0, rest = 0, box = 0;
			Plugins.OnUIThread(() =>
			{
				// A 240 by 268 client area; if the compose control's client height is 268, half is
				// 134.
				using (Form form = new Form { ClientSize = new Size(240, 268) })
				using (BaseUpdateControl compose = new BaseUpdateControl(fProgram.Resolver) { Dock = DockStyle.Fill })
				{
					form.Controls.Add(compose);
					// Eight items of two lines each, so the height they need is more than half.
					StatusListControlItem[] items = new StatusListControlItem[8];
					for (int i = 0; i < items.Length; ++i)
					{
						items[i] = new StatusListControlItem(compose, compose, compose, 15002, "bob", "A status long enough to take two lines " + i, DateTime.Now);
						items[i].Tag = new StatusListControlItemInfo(i, DateTime.Now.AddMinutes(-i));
					}
					compose.Init("", items);
					// Showing the form runs the layout, and the measurements below are taken only
					// after it.
					form.Show();
					StatusListBox answered = (StatusListBox)compose.Controls["ucListBox"];
					half = compose.ClientSize.Height / 2;
					shown = answered.Height;
					required = answered.RequiredHeight();
					// The space left below the answered list, which the text box must fill
					// exactly.
					rest = compose.ClientSize.Height - answered.Bottom;
					box = compose.Controls["txtContent"].Height;
				}
			});
			Assert.True(required > half);
			Assert.Equal(half, shown);
			Assert.Equal(rest, box);
		}

		[Fact]
		public void PendingTweetCancelledFromItsMenuIsNotSentAndEditedIsSentInItsPlace()
		{
			// Carol's status, which the draft replies to and the edited version must keep.
			IStatus status = PostAs("carol", "singsong", "Edit me " + Guid.NewGuid());
			using (PendingEvents events = new PendingEvents())
			{
				// A Your Tweets just tall enough for one item: the cancelled one makes it overflow, and once
				// it is cancelled the list is drawn at full width again, without the scroll bar.
				IFormControl view = Plugins.View("Twaddle.Plugin.Basic.CurrentUserTimelineFormControl");
				StatusListBox list = (StatusListBox)view.UserControl.Controls["ucTimeLine"];
				// Due in a minute, so the draft is still pending while it is edited.
				PendingTweet edited = new PendingTweet { Content = "Draft", InReplyToId = status.Id, SendAt = DateTime.Now.AddMinutes(1) };
				PendingItemManager.Instance.AddItem(edited);
				Plugins.WaitFor(() => list.CountItems() == 1);
				// Four pixels more than one item needs, so a second item makes the list overflow.
				Plugins.OnUIThread(() => view.UserControl.Height = list.RequiredHeight() + 4);
				PendingTweet cancelled = new PendingTweet { Content = "Cancelled " + Guid.NewGuid(), SendAt = DateTime.Now.AddSeconds(2) };
				PendingItemManager.Instance.AddItem(cancelled);
				// Converted through ToArgb because Color equality also compares known-colour
				// state, and GetPixel returns plain ARGB colours.
				Color thumb = Color.FromArgb(SystemColors.ControlDark.ToArgb());
				Plugins.WaitFor(() => list.CountItems() == 2);
				Assert.Contains(thumb, Drawn(list));
				// Cancelled before its two seconds are up, through the pending item menu.
				Compose.Entry(kMenu + "PendingItemMenuPlugin", m => m.Items(cancelled), "Cancel").PerformClick();
				Plugins.WaitFor(() => list.CountItems() == 1);
				Assert.DoesNotContain(thumb, Drawn(list));

				// Edit opens the post form with the draft's text, and " edited" is typed after it.
				BaseUpdateControl box = Compose.Post(Compose.Entry(kMenu + "PendingItemMenuPlugin", m => m.Items(edited), "Edit...").PerformClick,
					fQueue, b => b.Content += " edited");
				Assert.Equal("Draft edited", box.Content);

				IStatus sent = events.Status(fQueue.Tweet.Id);
				Assert.Equal(status.Id, sent.InReplyToStatusId);
				// Waits past the cancelled item's due time, so a late send would show up in the
				// checks below.
				Thread.Sleep(2500);
				Assert.Equal(new[] { "Created", "Cancelled" }, events.Of(cancelled.Id));
				// The draft itself ends as Cancelled; only the new item queued from the form is
				// sent.
				Assert.Equal(new[] { "Created", "Cancelled" }, events.Of(edited.Id));
				string timeline = fProgram.RequestAs("alice", "wonderland", HTTPVerb.GET, kTwitter + "statuses/user_timeline.xml");
				Assert.DoesNotContain(cancelled.Content, timeline);
				// ">Draft<" matches only an element whose text is exactly Draft.
				Assert.DoesNotContain(">Draft<", timeline);
			}
		}

		[Fact]
		public void SendMessageReachesTheAuthorsInboxAndAFailedMessageIsResentFromItsMenu()
		{
			IStatus status = PostAs("bob", "builder42", "Message me " + Guid.NewGuid());
			// No Send Message entry is offered for a status of the program's own user.
			Assert.Null(Compose.Entry(kMenu + "SendMessageMenuPlugin", m => m.Items(PostAs("alice", "wonderland", "Own " + Guid.NewGuid())), "Send Message..."));
			using (PendingEvents events = new PendingEvents())
			{
				string text = "Hello bob " + Guid.NewGuid();
				Compose.Post(Compose.Entry(kMenu + "SendMessageMenuPlugin", m => m.Items(status), "Send Message...").PerformClick,
					fQueue, b => b.Content = text);
				// The message item carries the id of the status it was started from.
				Assert.Equal(status.Id, fQueue.Message.InReplyToStatusId);
				IDirectMessage sent = events.DirectMessage(fQueue.Message.Id);
				Assert.Equal("bob", sent.Recipient.ScreenName);
				Assert.Contains(text, fProgram.RequestAs("bob", "builder42", HTTPVerb.GET, kTwitter + "direct_messages.xml"));

				// Bob messages alice, so replying to that message must set InReplyToMessageId.
				IDirectMessage received = Compose.Parse<IDirectMessage>(fProgram.RequestAs("bob", "builder42", HTTPVerb.POST,
					kTwitter + "direct_messages/new.xml", "screen_name", "alice", "text", "Question " + Guid.NewGuid()));
				Compose.Post(Compose.Entry(kMenu + "SendMessageMenuPlugin", m => m.Items(received), "Send Message...").PerformClick,
					fQueue, b => b.Content = "Answer");
				Assert.Equal(received.Id, fQueue.Message.InReplyToMessageId);
				Assert.Equal(15002, events.DirectMessage(fQueue.Message.Id).Recipient.Id);

				// The server refuses a message to carol while she does not follow alice.
				fProgram.RequestAs("carol", "singsong", HTTPVerb.POST, kTwitter + "friendships/destroy.xml", "screen_name", "alice");
				PendingDirectMessage refused = new PendingDirectMessage { Content = "Hello carol " + Guid.NewGuid(), ToUserId = 15003 };
				try
				{
					PendingItemManager.Instance.AddItem(refused);
					// Waits until the last event for the refused item is Failed.
					events.WaitFor(refused.Id, "Failed");
					Assert.Equal(PendingStatus.Failed, refused.Status);
				}
				finally
				{
					// Carol follows alice again in finally, so the resend below and later tests
					// can reach her.
					fProgram.RequestAs("carol", "singsong", HTTPVerb.POST, kTwitter + "friendships/create.xml", "screen_name", "alice");
				}
				// Resend goes through the pending item menu, with the same item and id as before.
				Compose.Entry(kMenu + "PendingItemMenuPlugin", m => m.Items(refused), "Resend").PerformClick();
				Assert.Equal(refused.Content, events.DirectMessage(refused.Id).Text);
				Assert.Contains(refused.Content, fProgram.RequestAs("carol", "singsong", HTTPVerb.GET, kTwitter + "direct_messages.xml"));
			}
		}

		[Fact]
		public void EmptyTweetOrMissingPictureFailsAndNothingIsPosted()
		{
			using (PendingEvents events = new PendingEvents())
			{
				PendingTweet empty = new PendingTweet { Content = string.Empty };
				PendingTweet missing = new PendingTweet { Content = "Missing " + Guid.NewGuid() };
				// A Guid-named file in the temp folder, which does not exist.
				missing.AddData("PicturePath", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png"));
				PendingItemManager.Instance.AddItem(empty);
				PendingItemManager.Instance.AddItem(missing);
				events.WaitFor(empty.Id, "Failed");
				events.WaitFor(missing.Id, "Failed");
				// Only the item with the missing picture has its Status checked here; the empty
				// one is checked through its Failed event only.
				Assert.Equal(PendingStatus.Failed, missing.Status);
				// Your Tweets draws the refused tweet in the drawing code's failed colour.
				Control list = Array.Find(fProgram.Form.Controls.Find("ucTimeLine", true),
					c => ((StatusListBox)c).FindFirst(new PendingStatusListControlItemFinder(empty.Id).MatchItem) != null);
				// Waits until a sampled pixel of Your Tweets has the failed colour.
				Plugins.WaitFor(() => Drawn(list).Contains(Color.FromArgb(255, 198, 198)));
				// A failed item offers Resend.
				Assert.NotNull(Compose.Entry(kMenu + "PendingItemMenuPlugin", m => m.Items(missing), "Resend"));
				Assert.DoesNotContain(missing.Content, fProgram.RequestAs("alice", "wonderland", HTTPVerb.GET, kTwitter + "statuses/user_timeline.xml"));
			}
		}

		[Fact]
		public void PictureIsUploadedToTwitPicAndItsLinkAddedWhileOtherLinksStayLong()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
			// A 4 by 3 PNG is written to the temp folder and deleted in finally.
			using (System.Drawing.Bitmap picture = new System.Drawing.Bitmap(4, 3))
				picture.Save(file, System.Drawing.Imaging.ImageFormat.Png);
			try
			{
				// The Pictures tab as the post form loads it, restoring a picture as when editing.
				Twaddle.UI.Utilities.Plugin info = Plugins.Info<IPostFormControlPlugin>("Twaddle.Plugin.Basic.PicturePostFormControl");
				IPostFormControlPlugin plugin = info.CreateInstance<IPostFormControlPlugin>();
				IPostFormControl tab = plugin.InstantiateControl(Twaddle.UI.MiniDI.Container.ResolverFor(info, plugin));
				// The Pictures tab has no btnTakePhoto control.
				Assert.Null(tab.PostFormControl.Controls["btnTakePhoto"]);
				PendingTweet opened = new PendingTweet();
				opened.AddData("PicturePath", file);
				// Init with an item that carries PicturePath restores that picture, as when an
				// item is opened for editing.
				tab.Init(opened);

				string text = "Picture " + Guid.NewGuid() + " http://example.org/a/long/path/to/" + Guid.NewGuid();
				PendingTweet pending = new PendingTweet { Content = text };
				// Submitted carries the restored picture onto the item that is posted.
				tab.Submitted(pending);
				using (PendingEvents events = new PendingEvents())
				{
					PendingItemManager.Instance.AddItem(pending);
					IStatus sent = events.Status(pending.Id);
					// The text stays whole, long link included, and a space and a TwitPic link
					// follow it.
					Assert.StartsWith(text + " http://twitpic.com/", sent.Text);
					// The link starts one character after the text; downloading it must return the
					// file's exact bytes.
					using (WebClient client = new WebClient())
						Assert.Equal(File.ReadAllBytes(file), client.DownloadData(sent.Text.Substring(text.Length + 1)));
				}
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void ShortenerReplacesEveryCopyOfALinkKeepsOneIsGdRefusesAndSkipsItemsThatSaySo()
		{
			IPendingItemProcessorPlugin shortener = Processor("Twaddle.Plugin.Basic.AutoURLShortener.Plugin");
			string link = "http://example.org/shorten/" + Guid.NewGuid();
			// One link twice, then a localhost link; the test expects that last link to be left
			// long.
			string text = link + " twice " + link + " and http://localhost/refused";

			PendingTweet tweet = new PendingTweet { Content = text };
			// PreProcess rewrites the item's Content in place.
			shortener.PreProcess(tweet);
			string[] words = tweet.Content.Split(' ');
			Assert.StartsWith("http://is.gd/", words[0]);
			// Both copies become the same short link, and the localhost link is left as it was.
			Assert.Equal(new[] { words[0], "twice", words[0], "and", "http://localhost/refused" }, words);
			// The link's own short link, not the short link of its short link made by a second request.
			using (WebClient client = new WebClient())
				Assert.Equal(client.DownloadString("http://is.gd/api.php?longurl=" + Uri.EscapeDataString(link)), words[0]);

			PendingDirectMessage message = new PendingDirectMessage { Content = text };
			shortener.PreProcess(message);
			// A direct message is shortened the same way, to the same text as the tweet.
			Assert.Equal(tweet.Content, message.Content);

			PendingTweet keptTweet = new PendingTweet { Content = text };
			// DoNotShortenURLs on an item leaves its Content untouched, for tweets and direct
			// messages alike.
			keptTweet.AddData("DoNotShortenURLs", true);
			PendingDirectMessage keptMessage = new PendingDirectMessage { Content = text };
			keptMessage.AddData("DoNotShortenURLs", true);
			shortener.PreProcess(keptTweet);
			shortener.PreProcess(keptMessage);
			Assert.Equal(text, keptTweet.Content);
			Assert.Equal(text, keptMessage.Content);
		}
	}
}
