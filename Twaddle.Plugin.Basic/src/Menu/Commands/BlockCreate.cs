/*
 * Command that blocks one user with an OAuth-signed POST to the Twitter blocks/create endpoint and
 * returns the user parsed from the XML reply. The constructor fixes the URL, credentials and Id,
 * and Perform sends the request through the resolved IOAuth service when the command queue runs
 * it.
 */
using Twaddle.Interface;
using Twaddle.Common.Twitter.Types;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.Menu.Commands
{
    public class BlockCreate : ICommand<IUserWithStatus>
    {       
        /// <summary>
        /// For user id 12345 the URL ends in create.xml?user_id=12345.
        /// </summary>
        private const string kUrlFormat = "http://api.twitter.com/1/blocks/create.xml?user_id={0}";

        private IDependencyResolver fResolver;

        private System.Uri fUrl;

        private string fToken;
        private string fSecret;
        private string fId;
        
        public BlockCreate(IDependencyResolver resolver, long userId, string token, string secret)
        {
            fResolver = resolver;
            fUrl = new System.Uri(string.Format(kUrlFormat, userId));
            fToken = token;
            fSecret = secret;

            // The Id is "BlockCreate_" plus the user id, e.g. BlockCreate_12345, so the same user
            // always gets the same Id.
            fId = string.Format("BlockCreate_{0}", userId);
        }

        #region ICommand Members

        public string Id
        {
            get { return fId; }
        }

        /// <summary>
        /// Returns true once the response has been deserialised, and the parsed user is handed out
        /// through result.
        /// </summary>
        public bool Perform(out IUserWithStatus result)
        {
            var oauth = fResolver.Resolve<IOAuth>();
            var response = oauth.Request(fUrl, HTTPVerb.POST, fToken, fSecret, null, null);

            using (var deserialiser = XmlSerialiserFactory.Get<IUserWithStatus>())
            {
                result = deserialiser.Deserialise(response);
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
