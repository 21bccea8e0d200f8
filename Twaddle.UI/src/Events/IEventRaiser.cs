/*
 * Declares the notifications raised when plugins retrieve, delete, send or change statuses, direct
 * messages, friends, retweets, pending items, blocked users and avatars. Every method takes the
 * plugin involved as its first argument. Methods that report retrieval pass the whole batch as a
 * list.
 */
using System.Collections.Generic;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.UI.Events
{
    interface IEventRaiser : IDependency
    {
        void OnStatusesRetrieved(IPlugin plugin, List<IStatus> statuses);
        /// <summary>
        /// Statuses retrieved for a user also pass the user they belong to.
        /// </summary>
        void OnStatusesForUserRetrieved(IPlugin plugin, IUser user, List<IStatus> statuses);
        void OnStatusDeleted(IPlugin plugin, IStatus status);

        void OnSentDirectMessagesRetrieved(IPlugin plugin, List<IDirectMessage> messages);
        void OnReceivedDirectMessagesRetrieved(IPlugin plugin, List<IDirectMessage> messages);
        void OnDirectMessageDeleted(IPlugin plugin, IDirectMessage message);

        void OnFriendsListRetrieved(IPlugin plugin, List<IUserWithStatus> friends);
        void OnFriendFollowed(IPlugin plugin, IUser user);
        void OnFriendUnfollowed(IPlugin plugin, IUser user);

        void OnMentionsRetrieved(IPlugin plugin, List<IStatus> mentions);
        void OnRetweetsToMeRetrieved(IPlugin plugin, List<IStatus> retweets);
        void OnRetweetsByMeRetrieved(IPlugin plugin, List<IStatus> retweets);
        void OnRetweetsOfMeRetrieved(IPlugin plugin, List<IStatus> retweets);

        /// <summary>
        /// For pending tweets, the update event takes a list while the others take a single tweet,
        /// and only the sent event passes the resulting status.
        /// </summary>
        void OnPendingTweetCreated(IPlugin plugin, IPendingTweet tweet);
        void OnPendingTweetUpdated(IPlugin plugin, List<IPendingTweet> tweets);
        void OnPendingTweetCancelled(IPlugin plugin, IPendingTweet cancelledTweet);
        void OnPendingTweetSent(IPlugin plugin, IPendingTweet tweet, IStatus result);
        void OnPendingTweetFailed(IPlugin plugin, IPendingTweet tweet);

        /// <summary>
        /// Pending direct messages follow the same pattern, and the sent event passes the resulting
        /// direct message.
        /// </summary>
        void OnPendingDirectMessageCreated(IPlugin plugin, IPendingDirectMessage message);
        void OnPendingDirectMessageUpdated(IPlugin plugin, List<IPendingDirectMessage> messages);
        void OnPendingDirectMessageCancelled(IPlugin plugin, IPendingDirectMessage cancelledMessage);
        void OnPendingDirectMessageSent(IPlugin plugin, IPendingDirectMessage message, IDirectMessage result);
        void OnPendingDirectMessageFailed(IPlugin plugin, IPendingDirectMessage message);

        void OnUserBlocked(IPlugin plugin, IUser user);
        void OnUserUnblocked(IPlugin plugin, IUser user);
        void OnUserReportedForSpam(IPlugin plugin, IUser user);

        void OnAvatarsUpdated(IPlugin plugin);
        /// <summary>
        /// Custom events pass a free-form name and untyped data for cases that the typed methods do
        /// not cover.
        /// </summary>
        void OnCustomEvent(IPlugin plugin, string name, object data);
    }
}
