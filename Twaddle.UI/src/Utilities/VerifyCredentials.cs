/*
 * Checks an access token pair by sending a signed GET through the resolved OAuth service to the
 * account verification endpoint, then deserialising the XML reply into a user. It returns true
 * whenever the request and deserialisation complete. The Id is built from the token, so each token
 * gets its own command identity.
 */
using System;
using OpenNETCF.Net;
using Twaddle.Interface;
using Twaddle.Common.Twitter.Types;

namespace Twaddle.UI.Utilities
{
	public class VerifyCredentials : ICommand<Interface.Twitter.IUser>
	{
		private const string kURL = "http://api.twitter.com/1/account/verify_credentials.xml";
		private IDependencyResolver fResolver;
		private string fToken;
		private string fTokenSecret;

		public VerifyCredentials(IDependencyResolver resolver, string token, string tokenSecret)
		{
			fResolver = resolver;
			fToken = token;
			fTokenSecret = tokenSecret;
		}

		public string Id
		{
			get
			{
				return String.Format("VerifyCredentials_{0}", fToken);
			}
		}

		public bool Perform(out Interface.Twitter.IUser result)
		{
			IOAuth oauth = fResolver.Resolve<IOAuth>();
			string response = oauth.Request(new Uri(kURL), HTTPVerb.GET, fToken, fTokenSecret, null, null);

			using (IXmlDeserialiser<Interface.Twitter.IUser> deserialiser = XmlSerialiserFactory.Get<Interface.Twitter.IUser>())
			{
				result = deserialiser.Deserialise(response);
			}
			return true;
		}

		public bool RequiresNetwork
		{
			get
			{
				return true;
			}
		}
	}
}
