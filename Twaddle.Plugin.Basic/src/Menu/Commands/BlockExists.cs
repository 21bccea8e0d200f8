using System.Net;
using Twaddle.Interface;
using Twaddle.Common.Twitter.Types;

namespace Twaddle.Plugin.Basic.Menu.Commands
{
    public class BlockExists : ICommand<bool>
    {
        private const string kUrl = "http://api.twitter.com/1/blocks/exists.xml";

        private IDependencyResolver fResolver;

        private IHttpRequestContent fContent;
        
        private string fToken;
        private string fSecret;
        private string fId;

        public BlockExists(IDependencyResolver resolver, long userId, string token, string secret)
        {
            fResolver = resolver;
            fToken = token;
            fSecret = secret;

            // The user_id parameter is added once here, so each instance checks exactly one user
            // and is not meant to be reused for another.
            fContent = fResolver.Resolve<IHttpRequestContent>();
            fContent.AddParameter("user_id", userId.ToString());

            fId = string.Format("BlockExists_{0}", userId);
        }

        #region ICommand Members

        public string Id
        {
            get { return fId; }
        }

        public bool Perform(out bool result)
        {
            // Defaults to "blocked"; only the server's Not Found answer flips it to false, so
            // any response without an exception counts as a block existing.
            result = true;

            var oauth = fResolver.Resolve<IOAuth>();
            try
            {
                oauth.Request(new System.Uri(kUrl), HTTPVerb.GET, fToken, fSecret, null, fContent);
            }
            catch (WebException ex)
            {
                // Any other failure leaves the block status unknown and goes to the queue's
                // exception callback.
                HttpWebResponse response = ex.Response as HttpWebResponse;
                if (response == null || response.StatusCode != HttpStatusCode.NotFound)
                {
                    throw;
                }
                result = false;
            }            

            // Reports success whenever the block status is known, so the queue's success callback
            // runs with it in either case.
            return true;
        }

        public bool RequiresNetwork
        {
            get { return true; }
        }

        #endregion
    }
}
