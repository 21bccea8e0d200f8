/*
 * Fetches one user's profile and status as XML from the Twitter REST API over OAuth and
 * deserialises it. The constructor resolves the request content, keeps the token and secret and
 * adds the user_id parameter; Perform then resolves an OAuth client, sends a GET with that content
 * and passes the reply to a deserialiser.
 */
using System;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Twitter.Types;

namespace Twaddle.Common.Twitter.User
{
    /// <summary>
    /// Gets information about a single user
    /// </summary>
    public class Show : Twaddle.Interface.ICommand<IUserWithStatus>
    {
        private const string kBaseUrl = "http://api.twitter.com/1/users/show.xml";

        private IDependencyResolver fResolver;
        private string fId;
        private IHttpRequestContent fRequestContent;
        private string fToken;
        private string fSecret;

        public Show(IDependencyResolver resolver, string token, string secret, long userId)
        {
            fResolver = resolver;
            fRequestContent = fResolver.Resolve<IHttpRequestContent>();
            fToken = token;
            fSecret = secret;
            fRequestContent.AddParameter("user_id", userId.ToString());
            // The user id makes the command id distinct per user, e.g. 42 gives "UserShow_42".
            fId = String.Format("UserShow_{0}", userId);
        }

        #region ICommand<IUserWithStatus> Members

        public string Id
        {
            get { return fId; }
        }

        public bool Perform(out IUserWithStatus result)
        {
            IOAuth oauth = fResolver.Resolve<IOAuth>();
            string xml = oauth.Request(new Uri(kBaseUrl), HTTPVerb.GET, fToken, fSecret, null, fRequestContent);

            using (IXmlDeserialiser<IUserWithStatus> deserialiser = XmlSerialiserFactory.Get<IUserWithStatus>())
            {
                result = deserialiser.Deserialise(xml);
            }

            // True is returned whenever the request and deserialisation return without throwing.
            return true;
        }

        public bool RequiresNetwork
        {
            get { return true; }
        } 

        #endregion
    }
}
