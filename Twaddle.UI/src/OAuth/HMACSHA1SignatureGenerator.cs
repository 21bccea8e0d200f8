/*
 * Produces OAuth HMAC-SHA1 signatures as Base64 text, keyed by the encoded consumer and token
 * secrets.
 */
using System;
using System.Text;
using Twaddle.Common.Utilities;
using Twaddle.UI.OAuth.Crypto;
using Twaddle.Interface;

namespace Twaddle.UI.OAuth
{
	internal class HMACSHA1SignatureGenerator : ISignatureGenerator
	{
		#region ISignatureGenerator Members

		public string AlgorithmName
		{
			get { return "HMAC-SHA1"; }
		}

		public string Sign(string consumerSecret, string tokenSecret, string content)
		{
			// The ampersand stays even without a token secret. For example, consumer secret "abc"
			// with a null token secret gives the key "abc&".
			string key = string.Format("{0}&{1}",
				Url.UrlEncode(consumerSecret),
				string.IsNullOrEmpty(tokenSecret) ? string.Empty : Url.UrlEncode(tokenSecret));

			HMACSHA1 hasher = new HMACSHA1(Encoding.ASCII.GetBytes(key));

			// Encoding.ASCII replaces any non-ASCII character with '?', so content should already
			// be percent-encoded.
			return Convert.ToBase64String(hasher.ComputeHash(Encoding.ASCII.GetBytes(content)));
		}

		#endregion
	}
}
