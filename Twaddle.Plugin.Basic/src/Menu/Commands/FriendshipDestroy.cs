/*
 * Unfollows one user through Twitter's friendships/destroy endpoint, naming the user either by
 * numeric id or by screen name. Each constructor resolves a request-content object up front and
 * puts exactly one identifying parameter into it. It also builds an Id that includes the target,
 * so commands for different users get different ids. Perform later sends that content in a signed
 * POST and deserialises the reply as a single user with status.
 */
using System;
using Twaddle.Common.Twitter.Types;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.Menu.Commands
{
	public class FriendshipDestroy: ICommand<IUserWithStatus>
	{
		private const string kUrl = "http://api.twitter.com/1/friendships/destroy.xml";

		private IDependencyResolver fResolver;
		private IHttpRequestContent fContent;
		private string fToken;
		private string fSecret;
		private string fId;

		public FriendshipDestroy(IDependencyResolver resolver, string token, string secret,
			long userId)
		{
			fResolver = resolver;
			fToken = token;
			fSecret = secret;

			// configure request parameters
			fContent = fResolver.Resolve<IHttpRequestContent>();
			fContent.AddParameter("user_id", userId.ToString());
			// For example, user 12345 gives FriendshipDestroy_UserId_12345; the UserId and
			// ScreenName prefixes keep an id and a screen name made of the same characters from
			// producing the same Id.
			fId = string.Format("FriendshipDestroy_UserId_{0}", userId);
		}

		public FriendshipDestroy(IDependencyResolver resolver, string token, string secret,
			string screenname)
		{
			fResolver = resolver;
			fToken = token;
			fSecret = secret;

			// configure request parameters
			fContent = fResolver.Resolve<IHttpRequestContent>();
			fContent.AddParameter("screen_name", screenname);
			fId = string.Format("FriendshipDestroy_ScreenName_{0}", screenname);
		}

		#region ICommand<IUserWithStatus> Members

		public string Id
		{
			get { return fId; }
		}

		public bool Perform(out IUserWithStatus result)
		{
			// get the api
			IOAuth oauth = fResolver.Resolve<IOAuth>();

			// perform the destroy
			string rawData = oauth.Request(new Uri(kUrl), HTTPVerb.POST,
				fToken, fSecret, null, fContent);

			// convert the result
			using (IXmlDeserialiser<IUserWithStatus> deserialiser = XmlSerialiserFactory.Get<IUserWithStatus>())
			{
				result = deserialiser.Deserialise(rawData);
			}

			return true;
		}

		public bool RequiresNetwork
		{
			get { return true; }
		}

		#endregion
	}
}
