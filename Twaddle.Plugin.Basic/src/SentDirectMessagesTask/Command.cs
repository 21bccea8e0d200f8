/*
 * Fetches the direct messages the user has sent, as XML from the Twitter API, and deserialises
 * them into IDirectMessage objects. The constructors add the query parameters once to a request
 * content object. Perform then makes a GET request through IOAuth, using the stored token and
 * secret. The two shorter constructors chain to the full one, passing a since id of -1 and a count
 * of 20.
 */
using System;
using Twaddle.Interface;
using Twaddle.Common.Twitter.Types;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.SentDirectMessagesTask
{
    public class Command : ICommand<IDirectMessage[]>
    {
        public Command(IDependencyResolver resolver, string token, string secret)
            : this(resolver, token, secret, -1, kDefaultCount)
        {

        }

        public Command(IDependencyResolver resolver, string token, string secret, long sinceId)
            : this(resolver, token, secret, sinceId, kDefaultCount)
        {

        }

        public Command(IDependencyResolver resolver, string token, string secret, long sinceId, int count)
        {
            fResolver       = resolver;
            fRequestContent = fResolver.Resolve<IHttpRequestContent>();
            fToken          = token;
            fSecret         = secret;

            // Any value below zero leaves the parameter out; for example, the default count of 20
            // adds count=20.
            if (count > -1)
            {
                fRequestContent.AddParameter("count", count.ToString());
            }

            // The default of -1 sends no since_id; a value of 0 or more is sent as it stands.
            if (sinceId > -1)
            {
                fRequestContent.AddParameter("since_id", sinceId.ToString());
            }

            // The Id encodes both values, so a since id of 100 and a count of 20 give
            // "SentDirectMessages_100_20", and commands with equal parameters share an Id.
            fId             = string.Format("SentDirectMessages_{0}_{1}", sinceId, count);
        }

        #region ICommand<IDirectMessage[]> Members

        public string Id
        {
            get { return fId; }
        }

        public bool Perform(out IDirectMessage[] result)
        {
            IOAuth oauth    = fResolver.Resolve<IOAuth>();
            string xml      = oauth.Request(new Uri(kURL), HTTPVerb.GET, fToken, fSecret, null, fRequestContent);

            using (IXmlDeserialiser<IDirectMessage[]> deserialiser = XmlSerialiserFactory.Get<IDirectMessage[]>())
            {
                result      = deserialiser.Deserialise(xml);
            }

            // True is returned whenever no exception escapes; an exception from the request or
            // from deserialising is passed on to the caller.
            return true;
        }

        public bool RequiresNetwork
        {
            get { return true; }
        }

        #endregion


        #region privates
        private const string                        kURL = "http://api.twitter.com/1/direct_messages/sent.xml";
        private const int                           kDefaultCount = 20;

        private IDependencyResolver                 fResolver;
        private IHttpRequestContent                 fRequestContent;
        private string                              fId;
        private string                              fToken     = string.Empty;
        private string                              fSecret    = string.Empty;
        #endregion
    }
}
