/*
 * Feeds hand-written Twitter XML through XmlSerialiserFactory and checks the objects it builds.
 * The status and user fragments are reused and edited with Replace to make arrays, a status with
 * coordinates, a user that carries its last status and a direct message.
 */
using System;
using System.Globalization;
using System.Threading;
using Twaddle.Common.Twitter.Types;
using Twaddle.Interface.Twitter;
using Xunit;

namespace Twaddle.Tests.Common
{
	public class TwitterXmlTests
	{
		private const string kUser =
			"<user><id>15001</id><name>Alice Archer</name><screen_name>alice</screen_name>" +
			"<profile_image_url>http://a0.twimg.com/profile_images/15001/alice_normal.png</profile_image_url>" +
			"<created_at>Tue Mar 03 10:00:00 +0000 2009</created_at></user>";

		/// <summary>
		/// The +0000 offset makes created_at a UTC time, which is the value the first test compares
		/// against.
		/// </summary>
		private const string kStatus =
			"<status><created_at>Sun Dec 13 21:52:33 +0000 2026</created_at><id>1003</id>" +
			"<text>@bob indeed</text><in_reply_to_status_id>1002</in_reply_to_status_id>" + kUser + "</status>";

		[Fact]
		public void StatusListAndSingleStatusParseWithUserAndDate()
		{
			// "1003" appears only in the id, so the second copy is the same status with id 1004,
			// which list[1] must carry.
			IStatus[] list = XmlSerialiserFactory.Get<IStatus[]>().Deserialise(
				"<statuses type=\"array\">" + kStatus + kStatus.Replace("1003", "1004") + "</statuses>");
			Assert.Equal(2, list.Length);
			Assert.Equal(1004, list[1].Id);

			IStatus status = XmlSerialiserFactory.Get<IStatus>().Deserialise(kStatus);
			Assert.Equal("@bob indeed", status.Text);
			Assert.Equal(1002L, status.InReplyToStatusId);
			Assert.Equal("alice", status.User.ScreenName);
			Assert.Equal(new DateTime(2026, 12, 13, 21, 52, 33, DateTimeKind.Utc), status.CreatedAt.ToUniversalTime());
		}

		[Fact]
		public void CoordinatesParseTheSameWhereTheDecimalSeparatorIsAComma()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// German culture writes decimals with a comma, so this shows that "53.96" is read in a
			// culture-independent way. The finally block restores the thread's culture so that
			// later tests are not affected.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				IStatus status = XmlSerialiserFactory.Get<IStatus>().Deserialise(kStatus.Replace("</text>", "</text><geo>53.96 -1.08</geo>"));
				Assert.Equal(53.96f, status.Latitude);
				Assert.Equal(-1.08f, status.Longitude);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void UsersListParsesWithTheirLastStatus()
		{
			// This builds a status with its user element removed and nests it inside the user.
			// Status.User must still come out as alice, so the parser has to link the status back
			// to the user that encloses it.
			string user = kUser.Replace("</user>", kStatus.Replace(kUser, "") + "</user>");
			IUserWithStatus[] users = XmlSerialiserFactory.Get<IUserWithStatus[]>().Deserialise(
				"<users type=\"array\">" + user + "</users>");
			Assert.Single(users);
			Assert.Equal("Alice Archer", users[0].Name);
			Assert.Equal(1003, users[0].Status.Id);
			Assert.Equal("alice", users[0].Status.User.ScreenName);
		}

		[Fact]
		public void DirectMessageListParsesSenderAndRecipient()
		{
			// The sender reuses the user fields without their user tags, and the recipient is
			// written inline.
			string message = "<direct_message><id>501</id><text>lunch?</text>" +
				"<created_at>Sat Dec 12 08:00:00 +0000 2026</created_at>" +
				"<sender>" + kUser.Replace("<user>", "").Replace("</user>", "") + "</sender>" +
				"<recipient><id>15002</id><name>Bob Baker</name><screen_name>bob</screen_name></recipient></direct_message>";
			IDirectMessage[] messages = XmlSerialiserFactory.Get<IDirectMessage[]>().Deserialise(
				"<direct-messages type=\"array\">" + message + "</direct-messages>");
			Assert.Equal("lunch?", messages[0].Text);
			Assert.Equal("alice", messages[0].Sender.ScreenName);
			Assert.Equal("bob", messages[0].Recipient.ScreenName);
			// Sat Dec 12 08:00:00 +0000 gives day 12 once the time is converted back to UTC.
			Assert.Equal(12, messages[0].CreatedAt.ToUniversalTime().Day);
		}
	}
}
