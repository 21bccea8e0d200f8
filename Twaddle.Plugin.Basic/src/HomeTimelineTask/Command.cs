/*
 * Fetches the signed-in user's home timeline as an array of statuses. The constructor fixes the
 * query, adding count and since_id only when they are not negative, and builds an Id from both
 * values. Perform sends a signed GET through the resolved IOAuth service with the stored token and
 * secret, then turns the XML reply into statuses.
 */
using System;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Twitter.Types;

namespace Twaddle.Plugin.Basic.HomeTimelineTask
{
    public class Command : ICommand<IStatus[]>
    {
        #region Private Constants

        private const string kURL = "http://api.twitter.com/1/statuses/home_timeline.xml";
        private const int kDefaultStatusCount = 20;

        #endregion

        #region Private Fields

        private IDependencyResolver fResolver;
        private IHttpRequestContent fRequest;
        private string fToken;
        private string fSecret;
        private string fId;

        #endregion

        #region Constructors

        /// <summary>
        /// Without a since id, -1 is passed, so no since_id parameter is sent and the newest
        /// statuses are returned.
        /// </summary>
        public Command(IDependencyResolver resolver, string token, string secret) :
            this(resolver, token, secret, -1, kDefaultStatusCount)
        {
        }

        public Command(IDependencyResolver resolver, string token, string secret, long sinceId) :
            this(resolver, token, secret, sinceId, kDefaultStatusCount)
        { }

        public Command(IDependencyResolver resolver, string token, string secret, long sinceId, int statusCount)
        {
            fResolver = resolver;
            fToken = token;
            fSecret = secret;
            fRequest = fResolver.Resolve<IHttpRequestContent>();
            // A count of 0 is still sent, because only negative values are left out.
            if (statusCount > -1)
            {
                fRequest.AddParameter("count", statusCount.ToString());
            }
            if (sinceId > -1)
            {
                fRequest.AddParameter("since_id", sinceId.ToString());
            }
            // For since id 100 and count 20 the Id is "HomeTimeline_100_20"; with no since id it
            // is "HomeTimeline_-1_20".
            fId = String.Format("HomeTimeline_{0}_{1}", sinceId, statusCount);
        }

        #endregion

        #region ICommand<IStatus[]> members

        public string Id
        {
            get { return fId; }
        }

        /// <summary>
        /// Perform the Home Timeline search.
        /// </summary>
        /// <param name="result">The statuses retrieved</param>
        /// <returns>True once the response has been deserialised</returns>
        public bool Perform(out IStatus[] result)
        {
            IOAuth oauth = fResolver.Resolve<IOAuth>();
            string data = oauth.Request(new Uri(kURL), HTTPVerb.GET, fToken, fSecret, null, fRequest);

            // The deserialiser is disposed by the using block once the array is built.
            using (IXmlDeserialiser<IStatus[]> deserialiser = XmlSerialiserFactory.Get<IStatus[]>())
            {
                result = deserialiser.Deserialise(data);
            }

            // Returns true on every path that reaches it; errors from the request or the parsing
            // are thrown to the caller, not turned into false.
            return true;
        }

        public bool RequiresNetwork
        {
            get { return true; }
        }

        #endregion
    }
}
