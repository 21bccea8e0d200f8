using System;
using Twaddle.Common.Twitter.Types;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.CurrentUserTimelineTask
{
	/// <summary>
	/// Fetches the updates of one user, normally the signed-in user.
	/// </summary>
	public class Command : ICommand<IStatus[]>
	{
		/// <summary>
		/// There is no extension here; Perform appends the user id and ".xml".
		/// </summary>
		private const string kURL = "http://api.twitter.com/1/statuses/user_timeline";
		private const int kDefaultStatusCount = 20;

		private IDependencyResolver fResolver;
		private IHttpRequestContent fRequestContent;
		private string fToken;
		private string fSecret;
		private long fUserId;
		private string fId;

		/// <summary>
		/// Retrieve Current User's Timeline
		/// </summary>
		/// <param name="resolver">IDependencyResolver</param>
		/// <param name="token"> OAuth Token</param>
		/// <param name="secret">OAuth SecretKey</param>
		/// <param name="userId">UserId to Retrieve timeline for. Typically current user Id</param>
		public Command(IDependencyResolver resolver, string token, string secret, long userId) : this(resolver, token, secret, userId, kDefaultStatusCount, -1)
		{

		}

		/// <summary>
		/// Retrieve Current User's Timeline
		/// </summary>
		/// <param name="resolver">IDependencyResolver</param>
		/// <param name="token"> OAuth Token</param>
		/// <param name="secret">OAuth SecretKey</param>
		/// <param name="userId">UserId to Retrieve timeline for. Typically current user Id</param>
		public Command(IDependencyResolver resolver, string token, string secret, long userId, int statusCount, long sinceStatusId)
		{
			fResolver = resolver;
			fToken = token;
			fSecret = secret;
			fUserId = userId;

			fRequestContent = fResolver.Resolve<IHttpRequestContent>();
			// A value of -1 or less leaves out the parameter, as in the mentions command.
			if (statusCount > -1)
			{
				fRequestContent.AddParameter("count", statusCount.ToString());
			}

			if (sinceStatusId > -1)
			{
				fRequestContent.AddParameter("since_id", sinceStatusId.ToString());
			}

			// The user id is not part of the id, so commands for different users with the same
			// count and sinceStatusId share one.
			fId = string.Format("CurrentUserTimeline_{0}_{1}", sinceStatusId, statusCount);
		}

		#region ICommand<IStatus[]> Members

		public string Id
		{
			get { return fId; }
		}

		public bool Perform(out IStatus[] result)
		{
			IOAuth oauth = fResolver.Resolve<IOAuth>();
			// E.g. user 42 gives ".../statuses/user_timeline/42.xml".
			string data = oauth.Request(new Uri(string.Format("{0}/{1}.xml", kURL, fUserId)), HTTPVerb.GET, fToken, fSecret, null, fRequestContent);

			using (IXmlDeserialiser<IStatus[]> deserialiser = XmlSerialiserFactory.Get<IStatus[]>())
			{
				result = deserialiser.Deserialise(data);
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
