/*
 * Holds a direct message waiting to be sent: recipient, text, reply targets, status and send time.
 * It also carries a bag of named extra values, locked on each access.
 */
using System;
using System.Collections.Generic;
using Twaddle.Interface;

namespace Twaddle.UI.Utilities
{
	public class PendingDirectMessage : IPendingDirectMessage 

	{
		/// <summary>
		/// A new Guid is made for each instance, so two messages never share an Id.
		/// </summary>
		public Guid Id { get { return fGuid; } }

		public void AddData<TDataType>(string name, TDataType data)
		{
			// Adding under a name that is already used replaces the old value.
			lock(fData)
				fData[name] = data;
		}

		public bool HasData<TDataType>(string name)
		{
			bool found;
			lock(fData)
				found = fData.ContainsKey(name);

			return found;
		}

		/// <summary>
		/// A missing name throws KeyNotFoundException and a wrong type throws InvalidCastException,
		/// so call HasData first; HasData itself ignores the type.
		/// </summary>
		public TDataType GetData<TDataType>(string name)
		{
			TDataType data;
			lock(fData)
				data = (TDataType)fData[name];

			return data;
		}

		private Guid fGuid = Guid.NewGuid();
		private Dictionary<string, object> fData = new Dictionary<string, object>();

		private string fContent;
		private long fToUserId;
		/// <summary>
		/// Null means the message is not a reply to a status.
		/// </summary>
		private long? fInReplyToStatusId;
		private long? fInReplyToMessageId;
		private PendingStatus fStatus;
		private DateTime fSendAt;


		#region IPendingDirectMessage Members


		public string Content
		{
			get
			{
				return (fContent);
			}
			set
			{
				fContent = value;
			}
		}

		public long ToUserId
		{
			get
			{
				return (fToUserId);
			}
			set
			{
				fToUserId = value;
			}
		}

		public long? InReplyToStatusId
		{
			get
			{
				return (fInReplyToStatusId);
			}
			set
			{
				fInReplyToStatusId = value;
			}
		}

		public long? InReplyToMessageId
		{
			get
			{
				return (fInReplyToMessageId);
			}
			set
			{
				fInReplyToMessageId = value;
			}
		}

		public PendingStatus Status
		{
			get
			{
				return (fStatus);
			}
			set
			{
				fStatus = value;
			}
		}

		public DateTime SendAt
		{
			get
			{
				return (fSendAt);
			}
			set
			{
				fSendAt = value;
			}
		}

		#endregion
	}
}
