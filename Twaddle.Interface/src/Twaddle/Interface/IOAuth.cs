using System;
using System.Collections.Generic;

namespace Twaddle.Interface
{
	public enum HTTPVerb
	{
		GET,
		POST
	}

	/// <summary>
	/// Makes OAuth signed requests and returns the response body.
	/// </summary>
	public interface IOAuth : IDependency
	{
		string Request(Uri url, HTTPVerb verb, string token, string secret, Dictionary<string, string> parameters, IHttpRequestContent content);

		/// <summary>
		/// Sends the request to url with the credentials of authServiceProvider delegated to it.
		/// </summary>
		string Echo(Uri url, Uri authServiceProvider, HTTPVerb verb, string token, string secret, Dictionary<string, string> parameters, IHttpRequestContent content);

		void XAuthorise(string username, string password, Uri url, out string token, out string secret);
	}

	public interface IOAuthParameter
	{
		string Name { get; }
		string Value { get; }
	}

	/// <summary>
	/// The body of a request. OAuthParameters are the ones that take part in the signature.
	/// </summary>
	public interface IHttpRequestContent : IDependency
	{
		void AddParameter(string name, string value);

		string ContentType { get; }
		IList<IOAuthParameter> OAuthParameters();
		byte[] Flatten();
	}

	/// <summary>
	/// A multipart/form-data body that can also carry files.
	/// </summary>
	public interface IMultipartFormHttpRequestContent : IHttpRequestContent
	{
		void AddBinaryContent(string name, string contentType, string charset, string transferEncoding, string fileName, byte[] data);
	}
}
