/*
 * Events announcing retrieved timelines, user timelines, direct messages, friends lists, mentions
 * and retweets, deletions, avatar updates, and each stage of a pending tweet or direct message.
 * The delegate types are brought in from EventHandlers by the static using, so their signatures
 * live there. The pending item events have no matching IEventSink call.
 */
using static Twaddle.Interface.EventHandlers;

namespace Twaddle.Interface
{
	public interface IEventSource : IDependency
	{
		event StatusesRetrievedHandler StatusesRetrieved;
		event StatusesForUserRetrievedHandler StatusesForUserRetrieved;
		event StatusDeletedHandler StatusDeleted;
		event SentDirectMessagesRetrievedHandler SentDirectMessagesRetrieved;
		event ReceivedDirectMessagesRetrievedHandler ReceivedDirectMessagesRetrieved;
		event DirectMessageDeletedHandler DirectMessageDeleted;
		event FriendsListRetrievedHandler FriendsListRetrieved;
		event MentionsRetrievedHandler MentionsRetrieved;
		event RetweetsToMeRetrievedHandler RetweetsToMeRetrieved;
		/// <summary>
		/// The pending tweet events follow one item from creation and edits until it is sent, fails
		/// or is cancelled. The direct message events below do the same.
		/// </summary>
		event PendingTweetCreatedHandler PendingTweetCreated;
		event PendingTweetUpdatedHandler PendingTweetUpdated;
		event PendingTweetCancelledHandler PendingTweetCancelled;
		event PendingTweetSentHandler PendingTweetSent;
		event PendingTweetFailedHandler PendingTweetFailed;
		event PendingDirectMessageCreatedHandler PendingDirectMessageCreated;
		event PendingDirectMessageUpdatedHandler PendingDirectMessageUpdated;
		event PendingDirectMessageCancelledHandler PendingDirectMessageCancelled;
		event PendingDirectMessageSentHandler PendingDirectMessageSent;
		event PendingDirectMessageFailedHandler PendingDirectMessageFailed;
		event AvatarsUpdatedHandler AvatarsUpdated;
	}
}
