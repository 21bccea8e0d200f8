// Stand-in for Microsoft.WindowsCE.Forms.ResponseSubmittedEventArgs and its handler: the user
// answered a notification.
using System;

namespace Microsoft.WindowsCE.Forms
{
	public delegate void ResponseSubmittedEventHandler(object sender, ResponseSubmittedEventArgs respevent);

	public class ResponseSubmittedEventArgs : EventArgs
	{
		private string fResponse;

		public ResponseSubmittedEventArgs(string response)
		{
			fResponse = response;
		}

		public string Response
		{
			get { return fResponse; }
		}
	}
}
