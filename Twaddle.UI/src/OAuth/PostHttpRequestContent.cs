using System.Collections.Generic;
using System.Text;
using Twaddle.Interface;

namespace Twaddle.UI.OAuth
{
	/// <summary>
	/// Form-encoded parameters; they are signed with the request and sent in the body of a POST or
	/// in the query of a GET.
	/// </summary>
	public class PostHttpRequestContent : IHttpRequestContent
	{
		private List<IOAuthParameter> fParameters = new List<IOAuthParameter>();

		public void AddParameter(string name, string value)
		{
			fParameters.Add(new OAuthParameter(name, value));
		}

		public string ContentType
		{
			get { return "application/x-www-form-urlencoded"; }
		}

		public IList<IOAuthParameter> OAuthParameters()
		{
			return fParameters;
		}

		public byte[] Flatten()
		{
			return Encoding.ASCII.GetBytes(OAuthParameter.Join(fParameters, "{0}={1}", "&"));
		}
	}
}
