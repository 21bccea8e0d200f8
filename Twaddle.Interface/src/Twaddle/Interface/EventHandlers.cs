/*
 * Delegate signatures for the events plugins raise, grouped by what they report: timelines and
 * deletions, direct messages, friends, mentions and retweets, the lifecycle of queued tweets and
 * messages, blocking and spam reports, avatars, and custom events. Retrieval events carry the
 * fetched items as one list, and single-item events carry just the affected object.
 */
using System.Collections.Generic;
using Twaddle.Interface.Twitter;

namespace Twaddle.Interface
{
	/// <summary>
	/// The delegate types of the IEventSource events. The plugin named first is the one the event
	/// came from.
	/// </summary>
	public static class EventHandlers
	{
		public delegate void StatusesRetrievedHandler(IPlugin plugin, List<IStatus> statuses);
		/// <summary>
		/// Also carries the user whose posts were fetched, since the list alone may be empty.
		/// </summary>
		public delegate void StatusesForUserRetrievedHandler(IPlugin plugin, IUser user, List<IStatus> statuses);
		public delegate void StatusDeletedHandler(IPlugin plugin, IStatus status);

		public delegate void SentDirectMessagesRetrievedHandler(IPlugin plugin, List<IDirectMessage> messages);
		public delegate void ReceivedDirectMessagesRetrievedHandler(IPlugin plugin, List<IDirectMessage> messages);
		public delegate void DirectMessageDeletedHandler(IPlugin plugin, IDirectMessage message);

		public delegate void FriendsListRetrievedHandler(IPlugin plugin, List<IUserWithStatus> friends);
		public delegate void FriendFollowedHandler(IPlugin plugin, IUser user);
		public delegate void FriendUnfollowedHandler(IPlugin plugin, IUser user);

		public delegate void MentionsRetrievedHandler(IPlugin plugin, List<IStatus> mentions);
		public delegate void RetweetsToMeRetrievedHandler(IPlugin plugin, List<IStatus> retweets);
		public delegate void RetweetsByMeRetrievedHandler(IPlugin plugin, List<IStatus> retweets);
		public delegate void RetweetsOfMeRetrievedHandler(IPlugin plugin, List<IStatus> retweets);

		public delegate void PendingTweetCreatedHandler(IPlugin plugin, IPendingTweet tweet);
		/// <summary>
		/// Update events carry a list, so one call can report several queued items changing at
		/// once.
		/// </summary>
		public delegate void PendingTweetUpdatedHandler(IPlugin plugin, List<IPendingTweet> tweets);
		public delegate void PendingTweetCancelledHandler(IPlugin plugin, IPendingTweet cancelledTweet);
		/// <summary>
		/// Sent events pair the queued item with the resulting post, because the queue entry and
		/// the posted status are different types.
		/// </summary>
		public delegate void PendingTweetSentHandler(IPlugin plugin, IPendingTweet tweet, IStatus result);
		public delegate void PendingTweetFailedHandler(IPlugin plugin, IPendingTweet tweet);

		public delegate void PendingDirectMessageCreatedHandler(IPlugin plugin, IPendingDirectMessage message);
		public delegate void PendingDirectMessageUpdatedHandler(IPlugin plugin, List<IPendingDirectMessage> messages);
		public delegate void PendingDirectMessageCancelledHandler(IPlugin plugin, IPendingDirectMessage cancelledMessage);
		public delegate void PendingDirectMessageSentHandler(IPlugin plugin, IPendingDirectMessage message, IDirectMessage result);
		public delegate void PendingDirectMessageFailedHandler(IPlugin plugin, IPendingDirectMessage message);

		public delegate void OnUserBlockedHandler(IPlugin plugin, IUser user);
		public delegate void OnUserUnblockedHandler(IPlugin plugin, IUser user);
		public delegate void OnUserReportedForSpamHandler(IPlugin plugin, IUser user);

		public delegate void AvatarsUpdatedHandler(IPlugin plugin);
		/// <summary>
		/// Carries an event name and untyped data for events outside the fixed set. Raisers and
		/// handlers must agree on each name and on the type of its data.
		/// </summary>
		public delegate void CustomEventHandler(IPlugin plugin, string name, object data);
	}
}
