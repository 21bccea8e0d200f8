using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Twaddle.Common.Utilities;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.AutoURLShortener
{
    /// <summary>
    /// Plugin to automate url shortening in outgoing tweets
    /// </summary>
    public class Plugin : IPendingItemProcessorPlugin
    {
        /// <summary>
        /// Key for per-item data that asks for links to be left as they are.
        /// </summary>
        public const string NoShortenURLs = "DoNotShortenURLs";

        /// <summary>
        /// The long URL is appended after it URL-encoded.
        /// </summary>
        private const string kAPIUrl = "http://is.gd/api.php?longurl=";

        private IDependencyResolver fResolver;

        #region IPlugin Members

        /// <summary>
        /// Initialisation function
        /// </summary>
        /// <param name="resolver">The dependency resolver</param>
        public void Initialise(IDependencyResolver resolver)
        {
            fResolver = resolver;
        }


        /// <summary>
        /// Replace the URLs in a pending tweet with their short forms
        /// </summary>
        /// <param name="pending">The pending tweet</param>
        /// <returns>Continue, so that further processing goes on</returns>
        public PreProcessResult PreProcess(IPendingTweet pending)
        {
            // Links are shortened when the stored flag is false or missing, as in the direct
            // message overload.
            bool doNotShorten = false;

            if (pending.HasData<bool>(NoShortenURLs))
            {
                doNotShorten = pending.GetData<bool>(NoShortenURLs);
            }

            if (!doNotShorten)
            {
                pending.Content = ReplaceURLs(pending.Content);
            }

            return PreProcessResult.Continue;
        }

        public void PostProcess(IPendingTweet pending, Twaddle.Interface.Twitter.IStatus status)
        {
            // Don't need to do anything after
        }

        /// <summary>
        /// Replace the URLs in a pending Direct Message with their short forms
        /// </summary>
        /// <param name="pending">The pending Direct Message</param>
        /// <returns>Continue, so that further processing goes on</returns>
        public PreProcessResult PreProcess(IPendingDirectMessage pending)
        {
            // Links are shortened by default and skipped only when the flag is true.
            bool shorten = true;

            if (pending.HasData<bool>(NoShortenURLs))
            {
                shorten = !pending.GetData<bool>(NoShortenURLs);
            }

            if (shorten)
            {
                pending.Content = ReplaceURLs(pending.Content);
            }

            return PreProcessResult.Continue;
        }

        public void PostProcess(IPendingDirectMessage pending, Twaddle.Interface.Twitter.IDirectMessage message)
        {
            // Don't need to do anything after
        }


        #endregion

        #region IConfigurablePlugin Members

        /// <summary>
        /// The Plugin identifier
        /// </summary>
        public string Id
        {
            get { return "Twaddle.Plugin.Basic.AutoURLShortener.Plugin"; }
        }

        /// <summary>
        /// The Plugin display name
        /// </summary>
        public string Name
        {
            get { return "Is.Gd URL shortener"; }
        }

        /// <summary>
        /// The Plugin description
        /// </summary>
        public string Description
        {
            get { return "Automatically shortens URLs in your tweets and Direct Messages using the Is.Gd URL shortening service"; }
        }

        /// <summary>
        /// Get the configuration panel for this plugin
        /// </summary>
        /// <returns>null, as this plugin does not need configuration</returns>
        public IPluginConfiguration Configuration(IAppSettings settings)
        {
            return null;
        }

        public UsageAmount Data
        {
            get { return UsageAmount.Low; }
        }

        public UsageAmount Memory
        {
            get { return UsageAmount.Minimal; }
        }

        public UsageAmount CPU
        {
            get { return UsageAmount.Minimal; }
        }

        public UsageAmount Battery
        {
            get { return UsageAmount.Low; }
        }

        public UsageAmount Storage
        {
            get { return UsageAmount.None; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Replace any URLs in a string with their shortened forms
        /// </summary>
        /// <param name="text">The text to be updated</param>
        /// <returns>The updated text</returns>
        private string ReplaceURLs(string text)
        {
            // Each search starts after the last replacement, and a match that is a short link put
            // in for an earlier copy is passed over, so no link is shortened twice.
            Regex regEx = Twaddle.Common.Utilities.Text.URLRegEx;
            int offset = 0;
            Match matchResults;
            List<string> shortLinks = new List<string>();

            while ((matchResults = regEx.Match(text, offset)) != null)
            {
                if (!matchResults.Success)
                {
                    break;
                }

                if (shortLinks.Contains(matchResults.Value))
                {
                    offset = matchResults.Index + matchResults.Length;
                    continue;
                }

                string shorter = ShortenURL(matchResults.Value);
                shortLinks.Add(shorter);
                // Replace swaps every copy of the URL, not only the match, so repeated links are
                // all shortened in one pass; a longer URL that starts with it is left whole.
                string url = matchResults.Value;
                text = regEx.Replace(text, delegate(Match match) { return match.Value == url ? shorter : match.Value; });
                // Example: a match at index 10 that shortens to 18 characters resumes the search
                // at 28.
                offset = matchResults.Index + shorter.Length;
            }

            return text;
        }

        /// <summary>
        /// Returns the shortened form of a URL
        /// </summary>
        /// <param name="longURL">The URL to be shortened</param>
        /// <returns>The shorted URL, or longURL on failure</returns>
        private string ShortenURL(string longURL)
        {
            // Falls back to the original URL, so a failed shortening leaves the post unchanged.
            string shortURL = longURL;

            try
            {
                StringBuilder sb = new StringBuilder();
                string requestString = String.Format("{0}{1}",
                    kAPIUrl,
                    Url.UrlEncode(longURL));

                WebRequest request = WebRequest.Create(requestString);
                using (WebResponse response = request.GetResponse())
                {
                    using (System.IO.Stream stream = response.GetResponseStream())
                    {
                        using (System.IO.MemoryStream mem = new System.IO.MemoryStream())
                        {
                            byte[] buffer = new byte[512];
                            int bytesRead = stream.Read(buffer, 0, buffer.Length);
                            while (bytesRead > 0)
                            {
                                // Decodes each chunk on its own; a multibyte character split
                                // across a 512-byte boundary would be decoded badly.
                                sb.Append(Encoding.UTF8.GetString(buffer, 0, bytesRead));
                                Array.Clear(buffer, 0, bytesRead);
                                bytesRead = stream.Read(buffer, 0, buffer.Length);
                            }

                            shortURL = sb.ToString();
                        }
                    }
                }
            }
            catch (WebException e)
            {
                ILogger log = fResolver.Resolve<ILogger>();

                log.WriteException(e, "Failure to shorten URL ({0})", longURL);

                shortURL = longURL;
            }

            return shortURL;
        }

        #endregion
    }
}
