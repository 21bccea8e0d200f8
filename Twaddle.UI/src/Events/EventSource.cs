/*
 * Implements IEventSource by declaring one public event for each notification the interface
 * defines. These cover fetched statuses, mentions, retweets and direct messages, deletions, follow
 * and unfollow, the lifecycle of pending tweets and direct messages, blocking and spam reports,
 * avatar updates and custom events. Each is a field-like event whose delegate stays null until a
 * handler subscribes, so code raising one has to check for null first.
 */
using Twaddle.Interface;
using static Twaddle.Interface.EventHandlers;
using Twaddle.Interface.Twitter;

namespace Twaddle.UI.Events
{
    class EventSource : IEventSource
    {
        #region Events

        public event StatusesRetrievedHandler StatusesRetrieved;
        public event StatusesForUserRetrievedHandler StatusesForUserRetrieved;
        public event StatusDeletedHandler StatusDeleted;
        public event SentDirectMessagesRetrievedHandler SentDirectMessagesRetrieved;
        public event ReceivedDirectMessagesRetrievedHandler ReceivedDirectMessagesRetrieved;
        public event DirectMessageDeletedHandler DirectMessageDeleted;
        public event FriendsListRetrievedHandler FriendsListRetrieved;
        public event FriendFollowedHandler FriendFollowed;
        public event FriendUnfollowedHandler FriendUnfollowed;
        public event MentionsRetrievedHandler MentionsRetrieved;
        public event RetweetsToMeRetrievedHandler RetweetsToMeRetrieved;
        public event RetweetsByMeRetrievedHandler RetweetsByMeRetrieved;
        public event RetweetsOfMeRetrievedHandler RetweetsOfMeRetrieved;
        /// <summary>
        /// Pending tweets and pending direct messages each have the same five stages: created,
        /// updated, cancelled, sent and failed.
        /// </summary>
        public event PendingTweetCreatedHandler PendingTweetCreated;
        public event PendingTweetUpdatedHandler PendingTweetUpdated;
        public event PendingTweetCancelledHandler PendingTweetCancelled;
        public event PendingTweetSentHandler PendingTweetSent;
        public event PendingTweetFailedHandler PendingTweetFailed;
        public event PendingDirectMessageCreatedHandler PendingDirectMessageCreated;
        public event PendingDirectMessageUpdatedHandler PendingDirectMessageUpdated;
        public event PendingDirectMessageCancelledHandler PendingDirectMessageCancelled;
        public event PendingDirectMessageSentHandler PendingDirectMessageSent;
        public event PendingDirectMessageFailedHandler PendingDirectMessageFailed;

        public event OnUserBlockedHandler UserBlocked;
        public event OnUserUnblockedHandler UserUnblocked;
        public event OnUserReportedForSpamHandler UserReportedForSpam;
        public event AvatarsUpdatedHandler AvatarsUpdated;
        public event CustomEventHandler CustomEventRaised;

        #endregion
    }
}
