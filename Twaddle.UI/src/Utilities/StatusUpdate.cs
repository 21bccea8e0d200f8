/*
 * Posts a status to Twitter as an OAuth-signed command. The constructor builds the request
 * parameters once. Perform then resolves IOAuth, sends the POST and deserialises the XML reply
 * into an IStatus.
 */
using System;
using System.Globalization;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Twitter;
using Twaddle.Common.Twitter.Types;

namespace Twaddle.UI.Utilities
{
	public class StatusUpdate : ICommand<IStatus>
	{
		private string fToken = string.Empty;
		private string fSecret = string.Empty;
		private const string kURL = "http://api.twitter.com/1/statuses/update.xml";
		private IDependencyResolver fResolver;
		private IHttpRequestContent fRequestContent;

		public StatusUpdate(IDependencyResolver resolver, string token, string secret, string status) :
			this(resolver, token, secret, status, null, null, null, false)
		{ }

		public StatusUpdate(IDependencyResolver resolver, string token, string secret, string status, long? replyToStatusId,
			float? latitude, float? longitude, bool showCoordinates)
		{
			fResolver = resolver;
			fToken = token;
			fSecret = secret;

			fRequestContent = fResolver.Resolve<IHttpRequestContent>();
			fRequestContent.AddParameter("status", status);

			// A reply id of 0 is sent, since only values above -1 pass the check; null or negative
			// values add nothing.
			if (replyToStatusId != null && replyToStatusId > -1)
			{
				fRequestContent.AddParameter("in_reply_to_status_id", replyToStatusId.ToString());
			}

			// Both coordinates must be present; one alone adds no location parameters at all. They
			// go in the service's own number form (a point), whatever the device's culture.
			if (longitude != null && latitude != null)
			{
				fRequestContent.AddParameter("lat", latitude.Value.ToString(CultureInfo.InvariantCulture));
				fRequestContent.AddParameter("long", longitude.Value.ToString(CultureInfo.InvariantCulture));
				// The flag is sent as bool.ToString(), so it reads "True" or "False".
				fRequestContent.AddParameter("display_coordinates", showCoordinates.ToString());
			}

			// A null reply id formats as empty text, so "hi" with no reply gives
			// "StatusUpdate_hi_". Two commands with the same text and reply id get the same Id.
			fId = string.Format("StatusUpdate_{0}_{1}", status, replyToStatusId);
		}

		#region ICommand<IStatus> Members

		private string fId;
		public string Id
		{
			get { return fId; }
		}

		/// <summary>
		/// Returns true whenever it returns at all. Request or deserialisation failures propagate
		/// as exceptions rather than as a false result.
		/// </summary>
		public bool Perform(out IStatus result)
		{
			IOAuth oauth = fResolver.Resolve<IOAuth>();
			string responseXml = oauth.Request(new Uri(kURL), HTTPVerb.POST, fToken, fSecret, null, fRequestContent);

			using (var deserialiser = XmlSerialiserFactory.Get<IStatus>())
			{
				result = deserialiser.Deserialise(responseXml);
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
