using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Twaddle.Common.Utilities;
using Twaddle.Interface;

namespace Twaddle.UI.OAuth
{
	/// <summary>
	/// OAuth 1.0 client: signs each request with the consumer pair and the user's token and sends
	/// it. A non-2xx answer throws the WebException of the request.
	/// </summary>
	public class OAuth : IOAuth
	{
		private const string kConsumerKey = "tw4ddleCk9Qx2LmP7vRb";
		private const string kConsumerSecret = "Zr8uN3sKq1YhW6eJt0cVgF5aPdXoLbM2iE7nTy4s";

		private IDependencyResolver fResolver;
		private INonceGenerator fNonceGenerator;
		private ITimestampGenerator fTimestampGenerator;
		private ISignatureGenerator fSignatureGenerator;

		public OAuth(IDependencyResolver resolver)
		{
			fResolver = resolver;
			fNonceGenerator = resolver.Resolve<INonceGenerator>();
			fTimestampGenerator = resolver.Resolve<ITimestampGenerator>();
			fSignatureGenerator = resolver.Resolve<ISignatureGenerator>();
		}

		#region IOAuth Members

		/// <summary>
		/// The content's parameters go in the query of a GET and in the body of a POST; parameters
		/// are extra oauth_ parameters for the header. Returns the body of the answer.
		/// </summary>
		public string Request(Uri url, HTTPVerb verb, string token, string secret, Dictionary<string, string> parameters, IHttpRequestContent content)
		{
			string method = verb.ToString();
			List<IOAuthParameter> bodyParameters = new List<IOAuthParameter>();
			if (content != null && method == "GET")
			{
				string query = OAuthParameter.Join(content.OAuthParameters(), "{0}={1}", "&");
				if (query.Length > 0)
				{
					url = new Uri(string.Format("{0}{1}{2}", url.AbsoluteUri, url.Query.Length > 0 ? "&" : "?", query));
				}
				content = null;
			}
			else if (content != null)
			{
				bodyParameters.AddRange(content.OAuthParameters());
			}

			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = method;
			request.Headers.Add("Authorization", Authorization(url, method, token, secret, parameters, bodyParameters));
			return Send(request, content);
		}

		/// <summary>
		/// OAuth Echo: the form goes to url, carrying a signed GET of authServiceProvider for that
		/// service to check the user with.
		/// </summary>
		public string Echo(Uri url, Uri authServiceProvider, HTTPVerb verb, string token, string secret, Dictionary<string, string> parameters, IHttpRequestContent content)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = verb.ToString();
			request.Headers.Add("X-Auth-Service-Provider", authServiceProvider.AbsoluteUri);
			request.Headers.Add("X-Verify-Credentials-Authorization", Authorization(authServiceProvider, "GET", token, secret, parameters, new List<IOAuthParameter>()));
			return Send(request, content);
		}

		/// <summary>
		/// xAuth: exchanges the user's name and password for an access token, signed with the
		/// consumer pair alone.
		/// </summary>
		public void XAuthorise(string username, string password, Uri url, out string token, out string secret)
		{
			IHttpRequestContent content = fResolver.Resolve<IHttpRequestContent>();
			content.AddParameter("x_auth_username", username);
			content.AddParameter("x_auth_password", password);
			content.AddParameter("x_auth_mode", "client_auth");

			token = null;
			secret = null;
			foreach (IOAuthParameter parameter in Parse(Request(url, HTTPVerb.POST, null, null, null, content)))
			{
				if (parameter.Name == "oauth_token")
				{
					token = parameter.Value;
				}
				else if (parameter.Name == "oauth_token_secret")
				{
					secret = parameter.Value;
				}
			}
		}

		#endregion

		/// <summary>
		/// The OAuth header value. The signature base string covers the oauth_ parameters, the
		/// query of url and the body parameters, sorted and encoded with Url.UrlEncode.
		/// </summary>
		private string Authorization(Uri url, string method, string token, string secret, Dictionary<string, string> parameters, List<IOAuthParameter> bodyParameters)
		{
			List<IOAuthParameter> oauth = new List<IOAuthParameter>();
			oauth.Add(new OAuthParameter("oauth_consumer_key", kConsumerKey));
			oauth.Add(new OAuthParameter("oauth_nonce", fNonceGenerator.Generate()));
			oauth.Add(new OAuthParameter("oauth_signature_method", fSignatureGenerator.AlgorithmName));
			oauth.Add(new OAuthParameter("oauth_timestamp", fTimestampGenerator.Generate()));
			if (!string.IsNullOrEmpty(token))
			{
				oauth.Add(new OAuthParameter("oauth_token", token));
			}
			oauth.Add(new OAuthParameter("oauth_version", "1.0"));
			if (parameters != null)
			{
				foreach (KeyValuePair<string, string> pair in parameters)
				{
					oauth.Add(new OAuthParameter(pair.Key, pair.Value));
				}
			}

			List<IOAuthParameter> signed = new List<IOAuthParameter>(oauth);
			signed.AddRange(bodyParameters);
			signed.AddRange(Parse(url.Query.TrimStart('?')));
			signed.Sort(new OAuthParameterComparer());

			string baseString = string.Format("{0}&{1}&{2}",
				method,
				Url.UrlEncode(url.GetLeftPart(UriPartial.Path)),
				Url.UrlEncode(OAuthParameter.Join(signed, "{0}={1}", "&")));
			oauth.Add(new OAuthParameter("oauth_signature", fSignatureGenerator.Sign(kConsumerSecret, secret, baseString)));

			return "OAuth " + OAuthParameter.Join(oauth, "{0}=\"{1}\"", ", ");
		}

		/// <summary>
		/// Reads "a=1&amp;b=2" into decoded name and value pairs.
		/// </summary>
		private static List<IOAuthParameter> Parse(string text)
		{
			List<IOAuthParameter> parameters = new List<IOAuthParameter>();
			foreach (string pair in text.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int equals = pair.IndexOf('=');
				parameters.Add(equals < 0
					? new OAuthParameter(Url.UrlDecode(pair), string.Empty)
					: new OAuthParameter(Url.UrlDecode(pair.Substring(0, equals)), Url.UrlDecode(pair.Substring(equals + 1))));
			}

			return parameters;
		}

		private static string Send(HttpWebRequest request, IHttpRequestContent content)
		{
			if (content != null)
			{
				byte[] body = content.Flatten();
				request.ContentType = content.ContentType;
				request.ContentLength = body.Length;
				using (Stream stream = request.GetRequestStream())
				{
					stream.Write(body, 0, body.Length);
				}
			}
			else if (request.Method == "POST")
			{
				request.ContentLength = 0;
			}

			using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			{
				using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
				{
					return reader.ReadToEnd();
				}
			}
		}
	}
}
