using System.Collections.Generic;
using System.Text;
using Twaddle.Common.Utilities;
using Twaddle.Interface;

namespace Twaddle.UI.OAuth
{
	internal class OAuthParameter : IOAuthParameter
	{
		private string fName;
		private string fValue;

		public OAuthParameter(string name, string value)
		{
			fName = name;
			fValue = value;
		}

		public string Name
		{
			get { return fName; }
		}

		public string Value
		{
			get { return fValue; }
		}

		/// <summary>
		/// Writes each parameter through format with its URL-encoded name and value, e.g.
		/// "{0}={1}" joined by "&amp;" gives "a=1&amp;b=x%20y".
		/// </summary>
		public static string Join(IEnumerable<IOAuthParameter> parameters, string format, string separator)
		{
			StringBuilder sb = new StringBuilder();
			foreach (IOAuthParameter parameter in parameters)
			{
				if (sb.Length > 0)
				{
					sb.Append(separator);
				}
				sb.AppendFormat(format, Url.UrlEncode(parameter.Name), Url.UrlEncode(parameter.Value));
			}

			return sb.ToString();
		}
	}
}
