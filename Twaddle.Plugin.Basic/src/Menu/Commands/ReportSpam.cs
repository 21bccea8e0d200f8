/*
 * Reports a user as spam by posting either a user id or a screen name over OAuth, then reads the
 * reported user back from the XML reply. The Id shows which form of identification was used.
 */
using System;
using Twaddle.Common.Twitter.Types;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.Menu.Commands
{
	class ReportSpam : ICommand<IUserWithStatus>
	{
		private const string kUrl = "http://api.twitter.com/1/report_spam.xml";
		private IDependencyResolver fResolver;
		private IHttpRequestContent fContent;
		private string fId;

		public ReportSpam(IDependencyResolver resolver, long userId)
		{
			fResolver = resolver;

			fContent = fResolver.Resolve<IHttpRequestContent>();
			// Each instance adds only one identifying parameter; the other constructor adds
			// screen_name instead.
			fContent.AddParameter("user_id", userId.ToString());

			fId = string.Format("ReportSpam_UserId_{0}", userId);
		}

		/// <summary>
		/// The screen name is sent as given, with no check for null or empty.
		/// </summary>
		public ReportSpam(IDependencyResolver resolver, string screenName)
		{
			fResolver = resolver;

			fContent = fResolver.Resolve<IHttpRequestContent>();
			fContent.AddParameter("screen_name", screenName);

			fId = string.Format("ReportSpam_ScreenName_{0}", screenName);
		}

		#region ICommand<IUserWithStatus> Members

		public bool Perform(out IUserWithStatus result)
		{
			IUserInfo userInfo = fResolver.Resolve<IUserInfo>();
			IOAuth oauth = fResolver.Resolve<IOAuth>();

			// Credentials are resolved when Perform runs, not at construction, so the user info
			// current at that moment is the one used.
			string data = oauth.Request(new Uri(kUrl), HTTPVerb.POST, userInfo.OAuthToken, userInfo.OAuthSecret, null, fContent);

			using (IXmlDeserialiser<IUserWithStatus> deserialiser = XmlSerialiserFactory.Get<IUserWithStatus>())
			{
				result = deserialiser.Deserialise(data);
			}

			return true;
		}

		public string Id
		{
			get { return fId; }
		}

		public bool RequiresNetwork
		{
			get { return true; }
		}

		#endregion

	}
}
