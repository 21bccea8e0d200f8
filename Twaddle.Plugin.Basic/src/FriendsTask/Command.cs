/*
 * Fetches the signed-in user's friends list from Twitter as an array of users with their latest
 * status. The constructor only stores the resolver and the OAuth token pair. Perform resolves
 * IOAuth at call time, sends a signed GET with no extra parameters, and deserialises the XML
 * reply.
 */
using System;
using Twaddle.Common.Twitter.Types;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.FriendsTask
{
	public class Command: ICommand<IUserWithStatus[]>
	{
		private const string kUrl = "http://api.twitter.com/1/statuses/friends.xml";
		private IDependencyResolver fResolver;
		private string fToken;
		private string fSecret;

		public Command(IDependencyResolver resolver, string token, string secret)
		{
			fResolver = resolver;
			fToken = token;
			fSecret = secret;
		}

		#region ICommand<IUserWithStatus[]> Members

		public string Id
		{
			// Every instance reports the same fixed Id, whatever token it holds.
			get { return "Friends"; }
		}

		public bool Perform(out IUserWithStatus[] result)
		{
			// get the api
			IOAuth oauth = fResolver.Resolve<IOAuth>();

			// get the data from twitter
			string rawData = oauth.Request(new Uri(kUrl), HTTPVerb.GET,
				fToken, fSecret, null, null);

			// convert the result
			using (IXmlDeserialiser<IUserWithStatus[]> deserialiser = XmlSerialiserFactory.Get<IUserWithStatus[]>())
			{
				result = deserialiser.Deserialise(rawData);
			}

			// Returns true whenever no exception is thrown; a failed request or parse leaves
			// Perform through an exception, not through false.
			return true;
		}

		public bool RequiresNetwork
		{
			get { return true; }
		}

		#endregion
	}
}
