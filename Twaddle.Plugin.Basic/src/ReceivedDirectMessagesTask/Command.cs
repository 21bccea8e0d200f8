/*
 * Fetches the Direct Messages received by the signed-in user. The constructor fixes the count and
 * since_id parameters, leaving each out when negative, and builds an Id from both. Perform sends a
 * signed GET through the resolved IOAuth service and turns the XML reply into an array of
 * messages.
 */
using System;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Twitter.Types;

namespace Twaddle.Plugin.Basic.ReceivedDirectMessagesTask
{
    public class Command : ICommand<IDirectMessage[]>
    {
        #region Private Constants

        private const string kURL = "http://api.twitter.com/1/direct_messages.xml";
        private const int kDefaultCount = 20;

        #endregion

        #region Private Fields

        private IDependencyResolver fResolver;
        private IHttpRequestContent fRequestContent;
        private string fId;
        /// <summary>
        /// Both start empty but are always replaced by the constructor arguments, since every
        /// constructor chains to the one that sets them.
        /// </summary>
        private string fToken = string.Empty;
        private string fSecret = string.Empty;

        #endregion

        #region Constructors

        public Command(IDependencyResolver resolver, string token, string secret) :
            this(resolver, token, secret, -1, kDefaultCount)
        { }

        public Command(IDependencyResolver resolver, string token, string secret, long sinceId) :
            this(resolver, token, secret, sinceId, kDefaultCount)
        { }

        public Command(IDependencyResolver resolver, string token, string secret, long sinceId, int count)
        {
            fResolver = resolver;
            fRequestContent = fResolver.Resolve<IHttpRequestContent>();
            fToken = token;
            fSecret = secret;
            // Only negative values are left out, so a count of 0 is still sent.
            if (count > -1)
            {
                fRequestContent.AddParameter("count", count.ToString());
            }
            if (sinceId > -1)
            {
                fRequestContent.AddParameter("since_id", sinceId.ToString());
            }
            // For since id 500 and count 20 the Id is "ReceivedDirectMessages_500_20"; the shorter
            // constructors give -1 for the since id and 20 for the count.
            fId = String.Format("ReceivedDirectMessages_{0}_{1}", sinceId, count);
        }

        #endregion

        #region ICommand<IDirectMessage[]> Members

        public string Id
        {
            get { return fId; }
        }

        public bool Perform(out IDirectMessage[] result)
        {
            IOAuth oauth = fResolver.Resolve<IOAuth>();
            string data = oauth.Request(new Uri(kURL), HTTPVerb.GET, fToken, fSecret, null, fRequestContent);

            using (IXmlDeserialiser<IDirectMessage[]> deserialiser = XmlSerialiserFactory.Get<IDirectMessage[]>())
            {
                result = deserialiser.Deserialise(data);
            }
            // Returns true whenever no exception was thrown; errors from the request or the
            // deserialiser reach the caller.
            return true;
        }

        public bool RequiresNetwork
        {
            get { return true; }
        }

        #endregion
    }
}
