/*
 * Trades a username and password for an OAuth token and secret through the resolved IOAuth
 * service, using a fixed access-token URI. The command returns them as TokenDetails and declares
 * that it needs the network.
 */
using System;
using Twaddle.Interface;
using Twaddle.UI.MiniDI;

namespace Twaddle.UI.Controls.Settings
{
	internal class TokenDetails
	{
		private string fToken;
		private string fSecret;

		public TokenDetails(string token, string secret)
		{
			fToken = token;
			fSecret = secret;
		}

		public string Token
		{
			get { return fToken; }
		}

		public string Secret
		{
			get { return fSecret; }
		}
	}

	internal class XAuthCommand
		: ICommand<TokenDetails>
	{
		private string fUsername;
		private string fPassword;

		public XAuthCommand(string username, string password)
		{
			fUsername = username;
			fPassword = password;
		}

		#region ICommand Members

		public string Id
		{
			// The Id is built from the username and the password's length, not from the password
			// text.
			get { return string.Format("XAuthCommand_{0}_{1}", fUsername, fPassword.Length); }
		}

		public bool Perform(out TokenDetails result)
		{
			IOAuth oauth = Container.Resolver.Resolve<IOAuth>();

			string token;
			string secret;
			oauth.XAuthorise(fUsername, fPassword, new Uri("https://twitter.com/oauth/access_token"), out token, out secret);
			result = new TokenDetails(token, secret);

			// Returns true whenever XAuthorise returns without throwing.
			return true;
		}

		public bool RequiresNetwork
		{
			get { return true; }
		}

		#endregion
	}
}
