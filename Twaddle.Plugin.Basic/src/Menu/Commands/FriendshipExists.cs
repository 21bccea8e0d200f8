/*
 * Checks whether the signed-in user follows a given screen name. The constructor sets the source
 * to the current user's id and the target to the screen name. Perform sends a signed GET and scans
 * the XML reply for the following flag of the source side. Any failure gives a result of false
 * rather than an error.
 */
using System;
using Twaddle.Interface;
using System.Xml;
using System.IO;

namespace Twaddle.Plugin.Basic.Menu.Commands
{
    public class FriendshipExists : ICommand<bool>
    {
        private const string kUrl = "http://api.twitter.com/1/friendships/show.xml";
        private IDependencyResolver fResolver;
        private IHttpRequestContent fContent;
        private string fId;

        public FriendshipExists(IDependencyResolver resolver, string screenname)
        {
            fResolver = resolver;
            fContent = fResolver.Resolve<IHttpRequestContent>();
            // The source id is read when the command is built, while the token and secret are read
            // again when Perform runs.
            fContent.AddParameter("source_id", fResolver.Resolve<IUserInfo>().Id.ToString());
            fContent.AddParameter("target_screen_name", screenname);
            fId = String.Format("FriendshipExists_{0}", screenname);
        }

        #region ICommand<bool> Members

        public bool Perform(out bool result)
        {
            IUserInfo userInfo = fResolver.Resolve<IUserInfo>();
            IOAuth oauth = fResolver.Resolve<IOAuth>();

            result = false;

            try
            {
                string data = oauth.Request(new Uri(kUrl), HTTPVerb.GET,
                        userInfo.OAuthToken, userInfo.OAuthSecret, null, fContent);

                bool findingResult = false;
                
                using (StringReader stringReader = new StringReader(data))
                using (XmlTextReader xmlReader = new XmlTextReader(stringReader))
                {
                    // With no XmlResolver set, external entities and DTDs in the reply are not
                    // fetched.
                    xmlReader.XmlResolver = null;
                    xmlReader.WhitespaceHandling = WhitespaceHandling.None;

                    while (xmlReader.Read())
                    {
                        // Only a following element after the source element counts. A following
                        // element met before it is skipped, and if none is found the result stays
                        // false.
                        if (String.Equals(xmlReader.Name, "source", StringComparison.OrdinalIgnoreCase))
                        {
                            findingResult = true;
                        }
                        else if (findingResult && 
                            String.Equals(xmlReader.Name, "following", StringComparison.OrdinalIgnoreCase))
                        {
                            // ReadElementContentAsBoolean reads the element's text, so "true" or
                            // "false" gives the result. The loop stops at the first match.
                            result = xmlReader.ReadElementContentAsBoolean();
                            break;
                        }
                    }
                }
            }
            catch
            {
                // Every exception, network or XML, is caught here, so a failed check cannot be
                // told apart from "not following".
                result = false;
            }
            // Returns true even when the request failed, so callers see only the result value.
            return true;
        }

        public string Id
        {
            get { return fId; }
        }

        public bool RequiresNetwork
        {
            get { return true; }
        }

        #endregion
    }
}
