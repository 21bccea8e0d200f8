/*
 * Wraps a request body that is already form-urlencoded, reporting the form content type and
 * sending the string as UTF-8 bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Twaddle.Interface;

namespace Twaddle.UI.OAuth
{
    public class PreFormattedHttpRequestContent
    {
        private string fContent;

        public PreFormattedHttpRequestContent(string content)
        {
            fContent = content;
        }

        public string ContentType
        {
            get
            {
                return "application/x-www-form-urlencoded";
            }
        }

        public System.Collections.Generic.IList<Twaddle.Interface.IOAuthParameter> OAuthParameters()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// No escaping happens here, so the content must already be form-urlencoded when it is
        /// passed to the constructor.
        /// </summary>
        public byte[] Flatten()
        {
            return Encoding.UTF8.GetBytes(fContent);
        }
    }
}
