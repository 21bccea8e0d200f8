/*
 * Fetches statuses retweeted to the signed-in user from Twitter. Both shorter constructors chain
 * into the last one, which resolves a request-content object. It adds count and since_id only when
 * their values are not negative, so -1 leaves a parameter out. Perform sends those parameters with
 * a signed GET and deserialises the reply as an array of statuses.
 */
using System;
using Twaddle.Common.Twitter.Types;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.RetweetsToMeTask
{
	/* http://apiwiki.twitter.com/REST-API-Documentation#RetweetedToMe */

	public class Command: ICommand<IStatus[]>
	{
		private const string kURL = "http://api.twitter.com/1/statuses/retweeted_to_me.xml";
		private const int kDefaultStatusCount = 20;
		
		private IDependencyResolver fResolver;
		private IHttpRequestContent fRequestContent;
		private string fId;

		/// <summary>
		/// Passes -1 as sinceId, so no since_id is sent, together with the default count of 20.
		/// </summary>
		public Command(IDependencyResolver resolver, string token, string secret)
			: this(resolver, token, secret, -1, kDefaultStatusCount)
		{
		}

		public Command(IDependencyResolver resolver, string token, string secret, long sinceId)
			: this(resolver, token, secret, sinceId, kDefaultStatusCount)
		{
		}

		public Command(IDependencyResolver resolver, string token, string secret, long sinceId, int statusCount)
		{
			fResolver = resolver;
			fRequestContent = fResolver.Resolve<IHttpRequestContent>();
			fToken = token;
			fSecret = secret;

			// check count parameter
			if (statusCount > -1)
			{
				fRequestContent.AddParameter("count", statusCount.ToString());
			}

			if (sinceId > -1)
			{
				fRequestContent.AddParameter("since_id", sinceId.ToString());
			}

			// generate my id
			fId = string.Format("RetweetsToMe_{0}_{1}", sinceId, statusCount);
		}

		#region ICommand<IStatus[]> Members

		public string Id
		{
			get { return fId; }
		}

		/// <summary>
		/// These initialisers run before any constructor body, which then overwrites both fields
		/// with the token and secret passed in.
		/// </summary>
		string fToken = string.Empty;
		string fSecret = string.Empty;

		public bool Perform(out IStatus[] result)
		{
			IOAuth oauth = fResolver.Resolve<IOAuth>();

			// get the data from twitter
			string rawData = oauth.Request(new Uri(kURL), HTTPVerb.GET,
				fToken, fSecret, null, fRequestContent);

			// convert the result
			using (IXmlDeserialiser<IStatus[]> deserialiser = XmlSerialiserFactory.Get<IStatus[]>())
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
