/*
 * Asks the service to delete one Direct Message and returns the message as parsed from the XML
 * reply. The constructor puts the message id into the request URL and the command Id. Perform
 * resolves IOAuth, sends an empty-bodied POST with the given token and secret, and deserialises
 * the response into an IDirectMessage.
 */
using System;
using Twaddle.Common.Twitter.Types;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.Menu.Commands
{
	//
	//  http://api.twitter.com/1/direct_messages/destroy/234933293.xml
	//
	public class DirectMessageDestroy : ICommand<IDirectMessage>
	{
        /// <summary>
        /// The message id fills {0} in the path, so no request body is needed.
        /// </summary>
        private const string kUrlFormat = "http://api.twitter.com/1/direct_messages/destroy/{0}.xml";

        private IDependencyResolver fResolver;
        private Uri fUrl;
        private string fId;
        /// <summary>
        /// These empty defaults are replaced by the constructor's arguments.
        /// </summary>
        private string fToken = string.Empty;
        private string fSecret = string.Empty;

        public DirectMessageDestroy(IDependencyResolver resolver, string token, string secret, long messageId)
        {
            fResolver = resolver;
            fToken = token;
            fSecret = secret;

            // Example: messageId 7 puts 7 in place of {0} in the path.
            fUrl = new Uri(string.Format(kUrlFormat, messageId));
            // Example: messageId 7 gives "DirectMessageDestrory_7".
            fId = string.Format("DirectMessageDestrory_{0}", messageId);
        }

		#region ICommand<IDirectMessage> Members

		public string Id
		{
            get { return fId; }
		}

        public bool Perform(out IDirectMessage result)
		{
            // request the destruction from the service
            IOAuth oAuth = fResolver.Resolve<IOAuth>();
            // Both trailing arguments are null because everything the request needs is in the URL.
            string responseContent = oAuth.Request(fUrl, HTTPVerb.POST, fToken, fSecret, null, null);

			// deserialise the returned xml
			using (IXmlDeserialiser<IDirectMessage> deserialiser = XmlSerialiserFactory.Get<IDirectMessage>())
			{
				result = deserialiser.Deserialise(responseContent);
			}
			// Returns true whenever deserialising finishes; exceptions from the request or the
			// parser reach the caller instead.
			return true;
		}

		public bool RequiresNetwork
		{
			get { return true; }
		}

		#endregion
	}
}
