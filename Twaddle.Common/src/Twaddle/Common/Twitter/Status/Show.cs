/*
 * Fetches a single status by its numeric id with an OAuth-signed GET request and turns the XML
 * reply into an IStatus. Perform resolves IOAuth from the resolver on each call, puts the id into
 * the URL, and passes the response text to a deserialiser from XmlSerialiserFactory, which is
 * disposed straight after use. Any exception along the way gives false with a null result instead
 * of propagating.
 */
using System;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Twitter.Types;

namespace Twaddle.Common.Twitter.Status
{
    public class Show : ICommand<IStatus>
    {
        private const string kUrlFormat = "http://api.twitter.com/1/statuses/show/{0}.xml";
        private IDependencyResolver fResolver;
        private string fToken;
        private string fSecret;

        private long fId;

        public Show(IDependencyResolver resolver,
            string token,
            string secret,
            long id)
        {
            fResolver = resolver;
            fToken = token;
            fSecret = secret;
            fId = id;
        }

        #region ICommand<IStatus> Members

        public string Id
        {
            // The id is built from the status id, so a status id of 42 gives "StatusShow_42".
            get { return String.Format("StatusShow_{0}", fId); }
        }

        public bool Perform(out IStatus result)
        {
            bool success = false;
            // The out parameter is set before the try, so the caller gets null whichever way the
            // method exits.
            result = null;

            try
            {
                IOAuth oauth = fResolver.Resolve<IOAuth>();
                string content = oauth.Request(new Uri(String.Format(Show.kUrlFormat, fId)), HTTPVerb.GET, fToken, fSecret, null, null);

                using (IXmlDeserialiser<IStatus> deserialiser = XmlSerialiserFactory.Get<IStatus>())
                {
                    result = deserialiser.Deserialise(content);
                }
                // Reached only when both the request and the deserialisation completed without
                // throwing.
                success = true;
            }
            catch        // if the XML deserialisation fails (and others) we have a null
            {
                result = null;
                success = false;
            }

            return success;
        }

        public bool RequiresNetwork
        {
            get { return true; }
        }

        #endregion
    }
}
