using System.Collections.Generic;
using Twaddle.Interface.Twitter;

namespace Twaddle.Interface
{
	/// <summary>
	/// Where a plugin reports what it did; each call is passed on as the matching IEventSource
	/// event.
	/// </summary>
	public interface IEventSink : IDependency
	{
		void OnStatusesUpdated(List<IStatus> statuses);
		void OnStatusesForUserUpdated(IUser user, List<IStatus> statuses);
		void OnStatusDeleted(IStatus status);

		void OnSentDirectMessagesRetrieved(List<IDirectMessage> messages);
		void OnReceivedDirectMessagesRetrieved(List<IDirectMessage> messages);
		void OnDirectMessageDeleted(IDirectMessage message);

		void OnFriendsListRetrieved(List<IUserWithStatus> friends);
		void OnFriendFollowed(IUser user);
		void OnFriendUnfollowed(IUser user);

		void OnMentionsRetrieved(List<IStatus> mentions);
		void OnRetweetsToMeRetrieved(List<IStatus> retweets);

		void OnUserBlocked(IUser user);
		void OnUserUnblocked(IUser user);
		void OnUserReportedForSpam(IUser user);

		void OnAvatarsUpdated();
	}
}
