using System;
using Twaddle.Interface;

namespace Twaddle.Common.UI
{
	/// <summary>
	/// Tag of a list row for a tweet or direct message that is queued but not yet sent: its send
	/// state and the pending object it stands for.
	/// </summary>
	public class PendingItemInfo
	{
		public enum State
		{
			Pending,
			Sending,
			Error,
			Cancelled,
			Processing,
			Success,
			// The views name some states differently: each name below is the state drawn above.
			Waiting = Pending,
			AttemptingSend = Sending,
			FailedSend = Error,
			Failed = Error,
			Cancelling = Cancelled,
			WaitingReachable = Processing
		}

		private Guid fId;
		private string fContent;
		private DateTime fSendAt;
		private long fInReplyToStatusId;
		private long fToUserId;
		private long fInReplyToMessageId;
		private State fStatus;
		private IPendingTweet fPendingTweet;
		private IPendingDirectMessage fPendingMessage;

		public PendingItemInfo(Guid id, string content, DateTime sendAt, long inReplyToId)
			: this(id, content, sendAt, inReplyToId, -1, -1)
		{
		}

		public PendingItemInfo(Guid id, string content, DateTime sendAt, long inReplyToStatusId, long toUserId, long inReplyToMessageId)
		{
			fId = id;
			fContent = content;
			fSendAt = sendAt;
			fInReplyToStatusId = inReplyToStatusId;
			fToUserId = toUserId;
			fInReplyToMessageId = inReplyToMessageId;
			fStatus = State.Pending;
		}

		public Guid Id
		{
			get { return fId; }
		}

		public string Content
		{
			get { return fContent; }
			set { fContent = value; }
		}

		public DateTime SendAt
		{
			get { return fSendAt; }
		}

		public State Status
		{
			get { return fStatus; }
			set { fStatus = value; }
		}

		public IPendingTweet PendingTweet
		{
			get { return fPendingTweet; }
			set { fPendingTweet = value; }
		}

		public IPendingDirectMessage PendingMessage
		{
			get { return fPendingMessage; }
			set { fPendingMessage = value; }
		}
	}
}
