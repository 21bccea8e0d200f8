/*
 * Holds the sent and received direct-message lists gathered before the direct messages form is
 * shown. The lists are stored exactly as given, with no copy and no null check.
 */
using System.Collections.Generic;
using Twaddle.Common.Repository;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.DirectMessagesFormControl
{
	public class PreloadData
	{
		private List<IDirectMessage> fSent;
		private List<IDirectMessage> fReceived;

		public PreloadData(List<IDirectMessage> sent, List<IDirectMessage> received)
		{
			fSent = sent;
			fReceived = received;
		}

		public List<IDirectMessage> Sent
		{
			get { return fSent; }
		}

		public List<IDirectMessage> Received
		{
			get { return fReceived; }
		}
	}
}
