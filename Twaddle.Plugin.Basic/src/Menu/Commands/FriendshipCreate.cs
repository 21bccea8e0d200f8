/*
 * Follows a user on behalf of the signed-in account. One of two constructors names the target by
 * numeric id or by screen name, and each adds that parameter and builds an Id. Perform sends a
 * signed POST through the resolved IOAuth service and returns the user from the XML reply.
 */
using System;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Twitter.Types;


namespace Twaddle.Plugin.Basic.Menu.Commands
{
    public class FriendshipCreate : ICommand<IUserWithStatus>
    {
        #region Private Fields
        private const string kUrl = "http://api.twitter.com/1/friendships/create.xml";
        private IDependencyResolver fResolver;
        private IHttpRequestContent fContent;
        private string fToken;
        private string fSecret;
        private string fId;
        #endregion

        #region Constructors

        public FriendshipCreate(IDependencyResolver resolver, string token, string secret, long userId)
        {
            fResolver = resolver;
            fToken = token;
            fSecret = secret;

            fContent = fResolver.Resolve<IHttpRequestContent>();
            fContent.AddParameter("user_id", userId.ToString());
            // The Id records which form was used, so id 42 gives "FriendshipCreate_UserId_42" and
            // screen name "bob" gives "FriendshipCreate_ScreenName_bob"; the same user named both
            // ways gets two different Ids.
            fId = String.Format("FriendshipCreate_UserId_{0}", userId);

        }

        public FriendshipCreate(IDependencyResolver resolver, string token, string secret, string screenname)
        {
            fResolver = resolver;
            fToken = token;
            fSecret = secret;

            fContent = fResolver.Resolve<IHttpRequestContent>();
            fContent.AddParameter("screen_name", screenname);
            fId = String.Format("FriendshipCreate_ScreenName_{0}", screenname);
        }

        #endregion

        #region ICommand<IUserWithStatus> Members

        public string Id
        {
            get { return fId; }
        }

        public bool Perform(out IUserWithStatus result)
        {
            IOAuth oauth = fResolver.Resolve<IOAuth>();
            // Each call posts the request again, so running the same command twice sends two
            // follow requests.
            string data = oauth.Request(new Uri(kUrl), HTTPVerb.POST, fToken, fSecret, null, fContent);

            using(IXmlDeserialiser<IUserWithStatus> deserialiser = XmlSerialiserFactory.Get<IUserWithStatus>())
            {
                result = deserialiser.Deserialise(data);
            }
            // Returns true whenever no exception was thrown; request and parsing errors reach the
            // caller.
            return true;
        }

        public bool RequiresNetwork
        {
            get { return true; }
        }

        #endregion
    }
}
