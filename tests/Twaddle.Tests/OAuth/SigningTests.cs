using System;
using Twaddle.Interface;
using Twaddle.Tests.Support;
using Twaddle.UI;
using Xunit;

namespace Twaddle.Tests.OAuth
{
	[Collection("Program")]
	public class SigningTests
	{
		private ProgramFixture fProgram;

		public SigningTests(ProgramFixture program)
		{
			fProgram = program;
		}

		/// <summary>
		/// A request signed through the program's IOAuth with alice's token: the parameter goes in
		/// the query of a GET and in the body of a POST.
		/// </summary>
		private string Request(string url, HTTPVerb verb, string name, string value)
		{
			IHttpRequestContent content = fProgram.Resolver.Resolve<IHttpRequestContent>();
			content.AddParameter(name, value);
			return fProgram.Resolver.Resolve<IOAuth>().Request(new Uri(url), verb, AppSettings.Get<string>("AuthToken"),
				AppSettings.Get<string>("AuthSecret"), null, content);
		}

		[Fact]
		public void SignedRequestsAreAccepted()
		{
			string text = "Signed & sent: 100% café " + Guid.NewGuid().ToString("N");

			Assert.Contains("<screen_name>bob</screen_name>", Request("http://api.twitter.com/1/users/show.xml", HTTPVerb.GET, "screen_name", "bob"));
			Assert.Contains(text.Replace("&", "&amp;"), Request("http://api.twitter.com/1/statuses/update.xml", HTTPVerb.POST, "status", text));
		}
	}
}
