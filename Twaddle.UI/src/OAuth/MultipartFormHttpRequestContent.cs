using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Twaddle.Interface;

namespace Twaddle.UI.OAuth
{
	/// <summary>
	/// A multipart/form-data body, parts in the order they were added. None of its parameters take
	/// part in the OAuth signature.
	/// </summary>
	public class MultipartFormHttpRequestContent : IMultipartFormHttpRequestContent
	{
		private string fBoundary = string.Format("----------{0:x}", DateTime.Now.Ticks);
		private MemoryStream fParts = new MemoryStream();

		public void AddParameter(string name, string value)
		{
			AddPart(string.Format("Content-Disposition: form-data; name=\"{0}\"", name), Encoding.UTF8.GetBytes(value));
		}

		/// <summary>
		/// charset is added to the part's content type and transferEncoding written as its
		/// Content-Transfer-Encoding, each only when given.
		/// </summary>
		public void AddBinaryContent(string name, string contentType, string charset, string transferEncoding, string fileName, byte[] data)
		{
			StringBuilder headers = new StringBuilder();
			headers.AppendFormat("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n", name, fileName);
			headers.AppendFormat("Content-Type: {0}", contentType);
			if (charset != null)
			{
				headers.AppendFormat("; charset={0}", charset);
			}
			if (transferEncoding != null)
			{
				headers.AppendFormat("\r\nContent-Transfer-Encoding: {0}", transferEncoding);
			}
			AddPart(headers.ToString(), data);
		}

		private void AddPart(string headers, byte[] data)
		{
			Write(string.Format("--{0}\r\n{1}\r\n\r\n", fBoundary, headers));
			fParts.Write(data, 0, data.Length);
			Write("\r\n");
		}

		private void Write(string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			fParts.Write(bytes, 0, bytes.Length);
		}

		public string ContentType
		{
			get { return "multipart/form-data; boundary=" + fBoundary; }
		}

		public IList<IOAuthParameter> OAuthParameters()
		{
			return new List<IOAuthParameter>();
		}

		/// <summary>
		/// The parts followed by the closing boundary.
		/// </summary>
		public byte[] Flatten()
		{
			MemoryStream body = new MemoryStream();
			fParts.WriteTo(body);
			byte[] end = Encoding.UTF8.GetBytes(string.Format("--{0}--\r\n", fBoundary));
			body.Write(end, 0, end.Length);
			return body.ToArray();
		}
	}
}
