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
		void OnRetweetsByMeRetrieved(List<IStatus> retweets);
		void OnRetweetsOfMeRetrieved(List<IStatus> retweets);

		void OnPendingTweetCreated(IPendingTweet tweet);
		void OnPendingTweetUpdated(List<IPendingTweet> tweets);
		void OnPendingTweetCancelled(IPendingTweet cancelledTweet);
		void OnPendingTweetSent(IPendingTweet tweet, IStatus result);
		void OnPendingTweetFailed(IPendingTweet tweet);

		void OnPendingDirectMessageCreated(IPendingDirectMessage message);
		void OnPendingDirectMessageUpdated(List<IPendingDirectMessage> messages);
		void OnPendingDirectMessageCancelled(IPendingDirectMessage cancelledMessage);
		void OnPendingDirectMessageSent(IPendingDirectMessage message, IDirectMessage result);
		void OnPendingDirectMessageFailed(IPendingDirectMessage message);

		void OnUserBlocked(IUser user);
		void OnUserUnblocked(IUser user);
		void OnUserReportedForSpam(IUser user);

		void OnAvatarsUpdated();
		void OnCustomEvent(string name, object data);
	}
}
