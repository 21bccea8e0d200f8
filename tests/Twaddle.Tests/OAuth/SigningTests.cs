using System;
using System.Text;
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

		/// <summary>
		/// A key longer than the 64-byte block is hashed first, as standard HMAC-SHA1 does, whether
		/// it is given to the constructor or through Key.
		/// </summary>
		[Fact]
		public void AKeyLongerThanTheBlockSignsAsStandardHmac()
		{
			byte[] key = Encoding.ASCII.GetBytes("consumer-secret-" + new string('k', 60) + "&token-secret");
			byte[] text = Encoding.ASCII.GetBytes("GET&http%3A%2F%2Fapi.twitter.com%2F1%2Fusers%2Fshow.xml&screen_name%3Dbob");
			byte[] expected = new System.Security.Cryptography.HMACSHA1(key).ComputeHash(text);

			Assert.Equal(expected, new UI.OAuth.Crypto.HMACSHA1(key).ComputeHash(text));
			Assert.Equal(expected, new UI.OAuth.Crypto.HMACSHA1 { Key = key }.ComputeHash(text));
		}
	}
}
