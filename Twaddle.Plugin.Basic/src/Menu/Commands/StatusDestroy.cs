/*
 * Command that deletes one status with an OAuth-signed POST to the Twitter statuses/destroy
 * endpoint and returns the status parsed from the XML reply. Unlike BlockCreate, it stores only
 * the status id and builds both the URL and its Id each time they are needed.
 */
using Twaddle.Interface;
using Twaddle.Common.Twitter.Types;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.Menu.Commands
{
    public class StatusDestroy : ICommand<IStatus>
    {
        private const string kURLBase = "http://api.twitter.com/1/statuses/destroy/";
        /// <summary>
        /// Response format suffix, appended after a dot following the status id.
        /// </summary>
        private const string kURLFormat = "xml";
        
        private IDependencyResolver fResolver;

        private long fStatusId;
        private string fToken;
        private string fSecret;

        public StatusDestroy(IDependencyResolver resolver, long statusId, string token, string secret)
        {
            fResolver = resolver;
            fStatusId = statusId;
            fToken = token;
            fSecret = secret;
        }

        #region ICommand<IStatus> Members

        /// <summary>
        /// Built on each read; for example, status 42 gives StatusDestroy_42.
        /// </summary>
        public string Id
        {
            get { return string.Format("StatusDestroy_{0}", fStatusId); }
        }

        public bool Perform(out IStatus result)
        {
            var oauth = fResolver.Resolve<IOAuth>();
            // For status 42 this gives .../statuses/destroy/42.xml.
            var url = string.Format("{0}{1}.{2}", kURLBase, fStatusId, kURLFormat);
            var response = oauth.Request(new System.Uri(url), HTTPVerb.POST, fToken, fSecret, null, null);

            using (var deserialiser = XmlSerialiserFactory.Get<IStatus>())
            {
                result = deserialiser.Deserialise(response);
            }

            // Returns true after deserialising, and the status reaches the caller through result.
            return true;
        }

        public bool RequiresNetwork
        {
            get { return true;  }
        }

        #endregion
    }
}
