/*
 * Asks the service to remove a block on one user and returns that user as parsed from the XML
 * reply. The constructor puts the user_id parameter into the request content and builds the
 * command Id. Perform resolves IOAuth, posts the content with the given token and secret, and
 * deserialises the reply into an IUserWithStatus.
 */
using System;
using Twaddle.Common.Twitter.Types;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.Menu.Commands
{
	//  http://groups.google.com/group/twitter-development-talk/browse_thread/thread/b9db5104cec09cd1
	//

	public class BlockDestroy : ICommand<IUserWithStatus>
	{
        /// <summary>
        /// Fixed endpoint; the target user goes in the request body as user_id, not in the URL.
        /// </summary>
        private const string kUrl = "http://api.twitter.com/1/blocks/destroy.xml";

		private IDependencyResolver fResolver;
        /// <summary>
        /// Resolved and filled once in the constructor, so the parameter is already in place when
        /// Perform posts it.
        /// </summary>
        private IHttpRequestContent fRequestContent;
		private string fToken;
		private string fSecret;
		private string fId;
        
        public BlockDestroy(IDependencyResolver resolver, long userId, string token, string secret)
		{
			fResolver = resolver;
            fRequestContent = fResolver.Resolve<IHttpRequestContent>();
            fToken = token;
            fSecret = secret;
            fRequestContent.AddParameter("user_id", userId.ToString());
			// Example: userId 42 gives "BlockDestroy_42", so commands for the same user share an
			// Id.
			fId = string.Format("BlockDestroy_{0}", userId);
		}

		#region ICommand<IUserWithStatus> Members

		public string Id
		{
			get { return fId; }
		}

		public bool Perform(out IUserWithStatus result)
		{
			// request the Block from the service
            IOAuth oAuth = fResolver.Resolve<IOAuth>();
            // The content object from the constructor is sent as the POST body.
            string responseContent = oAuth.Request(new Uri(kUrl), HTTPVerb.POST, fToken, fSecret, null, fRequestContent);

			// deserialise the returned xml
			using (IXmlDeserialiser<IUserWithStatus> deserialiser = XmlSerialiserFactory.Get<IUserWithStatus>())
			{
                result = deserialiser.Deserialise(responseContent);
			}

			// Always returns true; any exception from the request or from deserialising is not
			// caught here and reaches the caller instead.
			return true;
		}

		public bool RequiresNetwork
		{
			get { return true; }
		}

		#endregion
	}
}
