using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using Twaddle.Common.Twitter.Types;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Tests.Support;
using Twaddle.UI;
using Xunit;

namespace Twaddle.Tests.Timelines
{
	/// <summary>
	/// The avatar downloader event responder on the statuses the tasks raise: it fetches the
	/// avatars of users new to it, looks up reply targets unknown to the database, and stores the
	/// pictures in the avatar cache.
	/// </summary>
	[Collection("Program")]
	public class AvatarTests
	{
		private ProgramFixture fProgram;

		public AvatarTests(ProgramFixture program)
		{
			fProgram = program;
		}

		/// <summary>
		/// Builds one status element: the user id also forms the name "U&lt;id&gt;" and screen name
		/// "u&lt;id&gt;", and the last argument is the reply target, so Status(99000001, 99002,
		/// url, 99999999) is status 99000001 by u99002 answering 99999999.
		/// </summary>
		private static string Status(long id, long userId, string avatar, long inReplyTo)
		{
			return string.Format("<status><created_at>Sun Dec 13 21:52:33 +0000 2026</created_at><id>{0}</id>" +
				"<text>avatar test</text><in_reply_to_status_id>{3}</in_reply_to_status_id><user><id>{1}</id>" +
				"<name>U{1}</name><screen_name>u{1}</screen_name><profile_image_url>{2}</profile_image_url>" +
				"<created_at>Tue Mar 03 10:00:00 +0000 2009</created_at></user></status>", id, userId, avatar, inReplyTo);
		}

		private static Size StoredSize(long userId)
		{
			// The using disposes the bitmap, so the cache file is not held open after its size is
			// read.
			using (Bitmap stored = new Bitmap(Twaddle.UI.Cache.AvatarCache.PathFor(userId)))
			{
				return stored.Size;
			}
		}

		private static IAvatarRepository Avatars()
		{
			return Twaddle.UI.MiniDI.Container.Resolver.Resolve<IAvatarRepository>();
		}

		private static bool Known(string table, long id)
		{
			// The table name is spliced into the SQL text while the id is bound as a parameter;
			// true when at least one row has that id.
			return Database.ExecuteScalar<long>("select count(*) from " + table + " where Id = @Id",
				new Database.QueryParameter("@Id", id, DbType.Int64)) > 0;
		}

		/// <summary>
		/// Waits for a batch's handler, the avatar download it may queue and the event that raises.
		/// </summary>
		private static void Settle()
		{
			// Each Drain returns once everything queued before it has run, so work a handler
			// queues during one round is covered by the next; three rounds cover the handler, the
			// download and the event it raises.
			for (int i = 0; i < 3; ++i)
			{
				Plugins.Drain();
			}
		}

		[Fact]
		public void NewUsersAvatarsAreStoredAnUnknownReplyTargetIsLookedUpAndStoredOnesAreNotFetchedAgain()
		{
			int updated = 0;
			// Counts AvatarsUpdated raises; the count is reset before the second batch, whose
			// avatar URL is already stored.
			EventHandlers.AvatarsUpdatedHandler count = source => ++updated;
			IEventSource events = fProgram.Resolver.Resolve<IEventSource>();
			IAvatarURLRepository urls = fProgram.Resolver.Resolve<IAvatarURLRepository>();
			string bob = "http://a0.twimg.com/profile_images/15002/bob_normal.png";
			events.AvatarsUpdated += count;
			try
			{
				// A real reply to status 1005, posted through the server, so the home timeline
				// task meets a reply whose target and its author must be looked up.
				fProgram.RequestAs("bob", "builder42", HTTPVerb.POST, "http://api.twitter.com/1/statuses/update.xml",
					"status", "@dave no thanks " + Guid.NewGuid(), "in_reply_to_status_id", "1005");
				Plugins.Run(Plugins.TaskPlugin("Twaddle.Plugin.Basic.HomeTimelineTask").InstantiateTask());
				// ByUserId gives an empty string while no URL is stored, so this waits until both
				// the poster 15002 and the reply target's author 15004 have URLs.
				Plugins.WaitFor(() => urls.ByUserId(15002) != string.Empty && urls.ByUserId(15004) != string.Empty);
				Settle();
				Assert.True(updated > 0);

				updated = 0;
				// Status 99000003 by 15002, with an in_reply_to_user_id of 15004, nests status
				// 99000004 as its retweet: replacing "status>" renames both the opening and
				// closing tags to retweeted_status. Both carry the URL stored above.
				string retweet = Status(99000003, 15002, bob, 1005).Replace("</in_reply_to_status_id>", "</in_reply_to_status_id>" +
					"<in_reply_to_user_id>15004</in_reply_to_user_id>" + Status(99000004, 15002, bob, 1005).Replace("status>", "retweeted_status>"));
				// The event is raised directly, as a task would raise it, without going through
				// the server.
				fProgram.Resolver.Resolve<IEventSink>().OnStatusesUpdated(new List<IStatus>(
					XmlSerialiserFactory.Get<IStatus[]>().Deserialise("<statuses>" + retweet + "</statuses>")));
				Settle();
			}
			finally
			{
				// Unsubscribed in finally so the counter does not outlive the test on the shared
				// event source.
				events.AvatarsUpdated -= count;
			}

			Assert.Equal(bob, urls.ByUserId(15002));
			Assert.True(Known("User", 15004));
			Assert.True(Known("Status", 1005));
			Assert.Equal(new Size(48, 48), StoredSize(15004));
			// No raise for the second batch shows that already stored avatars were not fetched
			// again.
			Assert.Equal(0, updated);
		}

		[Fact]
		public void AvatarURLsOfTheUsersAskedForAreReadAlone()
		{
			IAvatarURLRepository urls = fProgram.Resolver.Resolve<IAvatarURLRepository>();
			urls.UpdateURLs(new Dictionary<long, string> {
				{ 99004, "http://a0.twimg.com/profile_images/99004/a.png" }, { 99005, "http://a0.twimg.com/profile_images/99005/b.png" } });
			// AvatarURLs filters by user id, so of the two URLs just stored only 99004 comes back.
			Assert.Equal(new[] { 99004L }, ((Twaddle.Common.Repository.Database.AvatarURL)urls).AvatarURLs(id => id == 99004).Keys);
		}

		[Fact]
		public void ALargerAvatarIsStoredAt48By48()
		{
			byte[] data;
			using (Bitmap large = new Bitmap(96, 72))
			using (MemoryStream stream = new MemoryStream())
			{
				large.Save(stream, ImageFormat.Png);
				data = stream.ToArray();
			}
			// Removes any cached file left by an earlier run, so the size read is what Store
			// writes now; File.Delete does not throw when the file is absent.
			File.Delete(Path.Combine(Twaddle.UI.Constants.Application.Path, "AvatarCache/99001"));
			// A 96 by 72 picture is expected back at 48 by 48, so Store does not keep the aspect
			// ratio.
			Avatars().Store(99001, data);
			Assert.Equal(new Size(48, 48), StoredSize(99001));
		}

		[Fact]
		public void ADownloadThatFailsDoesNotStopTheOthersOfItsBatch()
		{
			string reply = fProgram.RequestAs("dave", "spamalot", HTTPVerb.POST, "http://api.twitter.com/1/statuses/update.xml",
				"status", "Reply target " + Guid.NewGuid());
			// The first <id> element of the server's answer is taken as the new status's id.
			long target = long.Parse(Regex.Match(reply, "<id>(\\d+)</id>").Groups[1].Value);
			// The first status's avatar download is expected to fail, and its reply target
			// 99999999 is not posted here; the second has a working URL and answers the status
			// just posted.
			IStatus[] statuses = XmlSerialiserFactory.Get<IStatus[]>().Deserialise("<statuses>" +
				Status(99000001, 99002, "http://a0.twimg.com/profile_images/99002/gone.png", 99999999) +
				Status(99000002, 99003, "http://a0.twimg.com/profile_images/15003/carol_normal.png", target) + "</statuses>");
			IAvatarURLRepository urls = fProgram.Resolver.Resolve<IAvatarURLRepository>();

			fProgram.Resolver.Resolve<IEventSink>().OnStatusesUpdated(new List<IStatus>(statuses));
			// Waits until the second user's URL is stored and the posted target is in the
			// database; the first user's URL staying empty shows a failed download stores nothing.
			Plugins.WaitFor(() => urls.ByUserId(99003) != string.Empty && Known("Status", target));
			Assert.Equal(string.Empty, urls.ByUserId(99002));
		}
	}
}
