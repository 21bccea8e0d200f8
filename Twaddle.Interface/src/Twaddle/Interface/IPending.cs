using System;

namespace Twaddle.Interface
{
	/// <summary>
	/// Where a pending tweet or message is on its way out.
	/// </summary>
	public enum PendingStatus
	{
		Pending,
		Waiting,
		Sending,
		Failed,
		Offline,
		Cancelling
	}

	/// <summary>
	/// A tweet waiting to be sent. Plugins may attach named data to it.
	/// </summary>
	public interface IPendingTweet
	{
		Guid Id { get; }
		string Content { get; set; }
		long? InReplyToId { get; set; }
		DateTime SendAt { get; set; }
		PendingStatus Status { get; set; }

		void AddData<T>(string name, T data);
		bool HasData<T>(string name);
		T GetData<T>(string name);
	}

	/// <summary>
	/// A direct message waiting to be sent. Plugins may read named data attached to it.
	/// </summary>
	public interface IPendingDirectMessage
	{
		Guid Id { get; }
		string Content { get; set; }
		long ToUserId { get; set; }
		long? InReplyToStatusId { get; set; }
		long? InReplyToMessageId { get; set; }
		DateTime SendAt { get; set; }
		PendingStatus Status { get; set; }

		bool HasData<T>(string name);
		T GetData<T>(string name);
	}

	public interface IPendingItemManager : IDependency
	{
		void Cancel(IPendingTweet pending);
		void Resend(IPendingTweet pending);
		void Cancel(IPendingDirectMessage pending);
		void Resend(IPendingDirectMessage pending);
	}
}
