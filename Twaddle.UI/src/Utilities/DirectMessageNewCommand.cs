/*
 * Sends a Twitter direct message as a command. The constructor builds the POST body from the
 * message text and recipient id. Perform signs the request with the stored OAuth token and secret,
 * then turns the XML reply into an IDirectMessage.
 */
using System;
using System.Collections.Generic;
using Twaddle.Common.Twitter.Types;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.UI.Utilities
{
    public class DirectMessageNewCommand : ICommand<IDirectMessage>
    {
        private const string kUrl = "http://api.twitter.com/1/direct_messages/new.xml";

        private IDependencyResolver fResolver;
        private IHttpRequestContent fRequestContent;
        private string fId;
        private string fToken = string.Empty;
        private string fSecret = string.Empty;

        public DirectMessageNewCommand(IDependencyResolver resolver, string token, string secret,
            string content, long userId)
        {
            fResolver = resolver;
            fRequestContent = fResolver.Resolve<IHttpRequestContent>();
            fToken = token;
            fSecret = secret;

            // The parameters are added once, at construction, so every call to Perform posts this
            // same body.
            fRequestContent.AddParameter("text", content);
            fRequestContent.AddParameter("user_id", userId.ToString());

            // The id is built from the recipient and the text; for example, user 42 with text "hi"
            // gives "DirectMessageNew_42_hi".
            fId = string.Format("DirectMessageNew_{0}_{1}", userId, content);
        }

        #region ICommand<IDirectMessage> Members

        public string Id
        {
            get { return fId; }
        }

        public bool Perform(out IDirectMessage result)
        {
            // The OAuth service is resolved on each call instead of being kept from the
            // constructor.
            IOAuth oauth = fResolver.Resolve<IOAuth>();

            string responseXml = oauth.Request(new Uri(kUrl), HTTPVerb.POST, fToken, fSecret, null, fRequestContent);

            using (var deserialiser = XmlSerialiserFactory.Get<IDirectMessage>())
                result = deserialiser.Deserialise(responseXml);

            // Returns true whenever the request and the parsing finish; failures reach the caller
            // only as exceptions from those calls.
            return true;
        }

        public bool RequiresNetwork
        {
            get { return true; }
        }

        #endregion
    }
}
