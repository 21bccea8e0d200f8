/*
 * Requests the user's mentions over OAuth and turns the XML reply into statuses. The shorter
 * constructors chain down to the widest one, which builds the query parameters once. Perform sends
 * those parameters with the stored token and secret and deserialises the reply. The Id string
 * records the since id and the count that were used.
 */
using System;
using Twaddle.Common.Twitter.Types;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.MentionsTask
{
	public class Command : ICommand<IStatus[]>
	{
		private const string kURL = "http://api.twitter.com/1/statuses/mentions.xml";
		private const int kDefaultStatusCount = 20;

		private IDependencyResolver fResolver;

		private IHttpRequestContent fContent;
		private string fId;

		/// <summary>
		/// Passes -1 as the since id, so no since_id parameter is sent and the default count of 20
		/// is used.
		/// </summary>
		public Command(IDependencyResolver resolver, string token, string secret) : this(resolver, token, secret, -1)
		{

		}

		public Command(IDependencyResolver resolver, string token, string secret, long sinceId)
			: this(resolver, token, secret, sinceId, kDefaultStatusCount)
		{
		}

		public Command(IDependencyResolver resolver, string token, string secret, long sinceId, int statusCount)
		{
			fResolver = resolver;

			fToken = token;
			fSecret = secret;

			fContent = fResolver.Resolve<IHttpRequestContent>();

			// A value of -1 means "not set" and is left out, while 0 or more is sent. For example,
			// sinceId 500 with count 20 adds count 20 and since_id 500 and gives the Id
			// Mentions_500_20.
			if (statusCount > -1)
			{
				fContent.AddParameter("count", statusCount.ToString());
			}

			if (sinceId > -1)
			{
				fContent.AddParameter("since_id", sinceId.ToString());
			}

			fId = string.Format("Mentions_{0}_{1}", sinceId, statusCount);
		}

		#region ICommand<IStatus[]> Members

		public string Id
		{
			get { return fId; }
		}

		public bool Perform(out IStatus[] result)
		{
			IOAuth oauth = fResolver.Resolve<IOAuth>();
			string data = oauth.Request(new Uri(kURL), HTTPVerb.GET, fToken, fSecret, null, fContent);

			using (IXmlDeserialiser<IStatus[]> deserialiser = XmlSerialiserFactory.Get<IStatus[]>())
			{
				result = deserialiser.Deserialise(data);
			}

			// Returns true whenever no exception occurs; errors from the request or the
			// deserialiser reach the caller as exceptions.
			return true;
		}

		/// <summary>
		/// These fields start as empty strings and are then overwritten in the constructor, because
		/// field initialisers run before the constructor body wherever the fields are declared.
		/// </summary>
		private string fToken = string.Empty;
		private string fSecret = string.Empty;

		public bool RequiresNetwork
		{
			get { return true; }
		}

		#endregion
	}
}
