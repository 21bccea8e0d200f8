using System;
using System.Collections.Generic;
using Twaddle.Interface;

namespace Twaddle.UI.Utilities
{
	/// <summary>
	/// A tweet waiting to be sent, plus named data that plugins attach to it (a picture path, for
	/// example). The Guid is fixed at construction and identifies it.
	/// </summary>
	public class PendingTweet : IPendingTweet
	{
		private Guid fGuid = Guid.NewGuid();
		private Dictionary<string, object> fData = new Dictionary<string, object>();

		private string fContent;
		private long? fInReplyToId;
		private PendingStatus fStatus;
		private DateTime fSendAt;

		#region IPendingTweet Members

		public Guid Id { get { return fGuid; } }

		public string Content
		{
			get { return fContent; }
			set { fContent = value; }
		}

		/// <summary>
		/// Null for a plain update, otherwise the status being replied to.
		/// </summary>
		public long? InReplyToId
		{
			get { return fInReplyToId; }
			set { fInReplyToId = value; }
		}

		public PendingStatus Status
		{
			get { return fStatus; }
			set { fStatus = value; }
		}

		public DateTime SendAt
		{
			get { return fSendAt; }
			set { fSendAt = value; }
		}

		public void AddData<TDataType>(string name, TDataType data)
		{
			lock (fData)
				fData[name] = data;
		}

		public bool HasData<TDataType>(string name)
		{
			lock (fData)
				return fData.ContainsKey(name);
		}

		public TDataType GetData<TDataType>(string name)
		{
			lock (fData)
				return (TDataType)fData[name];
		}

		#endregion
	}
}
