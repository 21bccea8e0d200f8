using System;
using System.Net;
using Twaddle.Interface;
using Twaddle.Tests.Support;
using Twaddle.UI;
using Twaddle.UI.Controls.Settings;
using Xunit;

namespace Twaddle.Tests.OAuth
{
	[Collection("Program")]
	public class SigningTests
	{
		private const string kUsersShow = "http://api.twitter.com/1/users/show.xml";

		private ProgramFixture fProgram;

		public SigningTests(ProgramFixture program)
		{
			fProgram = program;
		}

		/// <summary>
		/// A request signed through the program's IOAuth with alice's token: the parameter goes in
		/// the query of a GET and in the body of a POST.
		/// </summary>
		private string Request(string url, HTTPVerb verb, string secret, string name, string value)
		{
			IHttpRequestContent content = fProgram.Resolver.Resolve<IHttpRequestContent>();
			content.AddParameter(name, value);
			return fProgram.Resolver.Resolve<IOAuth>().Request(new Uri(url), verb, AppSettings.Get<string>("AuthToken"), secret, null, content);
		}

		private static void AssertRefused(Action request)
		{
			WebException refused = Assert.Throws<WebException>(request);
			Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)refused.Response).StatusCode);
		}

		[Fact]
		public void SignedRequestsAreAccepted()
		{
			string secret = AppSettings.Get<string>("AuthSecret");
			string text = "Signed & sent: 100% café " + Guid.NewGuid().ToString("N");

			Assert.Contains("<screen_name>bob</screen_name>", Request(kUsersShow, HTTPVerb.GET, secret, "screen_name", "bob"));
			Assert.Contains(text.Replace("&", "&amp;"), Request("http://api.twitter.com/1/statuses/update.xml", HTTPVerb.POST, secret, "status", text));
		}

		[Fact]
		public void AWrongTokenSecretIsRefused()
		{
			AssertRefused(() => Request(kUsersShow, HTTPVerb.GET, AppSettings.Get<string>("AuthSecret") + "0", "screen_name", "bob"));
		}

		[Fact]
		public void AWrongPasswordIsRefused()
		{
			TokenDetails token;
			AssertRefused(() => new XAuthCommand(ProgramFixture.kUser, "not" + ProgramFixture.kPassword).Perform(out token));
		}
	}
}
