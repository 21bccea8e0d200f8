/*
 * Passes event callbacks from a single plugin on to the shared IEventRaiser. Every method adds the
 * plugin given at construction as the first argument, so listeners can tell which plugin produced
 * the event. Each method is a direct one-to-one forward: arguments go through unchanged, with no
 * filtering, buffering, copying of lists or switching of threads. Whatever the raiser does,
 * including throwing, happens on the caller's thread inside these calls. One sink is meant per
 * plugin, because the plugin identity is fixed for the sink's lifetime.
 */
using System.Collections.Generic;
using Twaddle.UI.PeriodicUpdater;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.UI.Events
{
    class EventSink : IEventSink, IDependency
    {
        /// <summary>
        /// Both references are kept as given. Neither is checked for null, so a null raiser shows
        /// up only when the first event is forwarded.
        /// </summary>
        public EventSink(Interface.IPlugin plugin, IEventRaiser raiser)
        {
            fPlugin = plugin;
            fRaiser = raiser;
        }

        /// <summary>
        /// The list instance itself is handed on, so changes the raiser or its listeners make to it
        /// are seen by the plugin that passed it.
        /// </summary>
        public void OnStatusesUpdated(List<IStatus> statuses)
        {
            fRaiser.OnStatusesRetrieved(fPlugin, statuses);
        }

        public void OnStatusesForUserUpdated(IUser user, List<IStatus> statuses)
        {
            fRaiser.OnStatusesForUserRetrieved(fPlugin, user, statuses);
        }

        public void OnStatusDeleted(IStatus status)
        {
            fRaiser.OnStatusDeleted(fPlugin, status);
        }

        public void OnSentDirectMessagesRetrieved(List<IDirectMessage> messages)
        {
            fRaiser.OnSentDirectMessagesRetrieved(fPlugin, messages);
        }

        public void OnReceivedDirectMessagesRetrieved(List<IDirectMessage> messages)
        {
            fRaiser.OnReceivedDirectMessagesRetrieved(fPlugin, messages);
        }

        public void OnDirectMessageDeleted(IDirectMessage message)
        {
            fRaiser.OnDirectMessageDeleted(fPlugin, message);
        }

        public void OnFriendsListRetrieved(List<IUserWithStatus> friends)
        {
            fRaiser.OnFriendsListRetrieved(fPlugin, friends);
        }

        public void OnFriendFollowed(IUser user)
        {
            fRaiser.OnFriendFollowed(fPlugin, user);
        }

        public void OnFriendUnfollowed(IUser user)
        {
            fRaiser.OnFriendUnfollowed(fPlugin, user);
        }

        public void OnMentionsRetrieved(List<IStatus> mentions)
        {
            fRaiser.OnMentionsRetrieved(fPlugin, mentions);
        }

        public void OnRetweetsToMeRetrieved(List<IStatus> retweets)
        {
            fRaiser.OnRetweetsToMeRetrieved(fPlugin, retweets);
        }

        public void OnRetweetsByMeRetrieved(List<IStatus> retweets)
        {
            fRaiser.OnRetweetsByMeRetrieved(fPlugin, retweets);
        }

        public void OnRetweetsOfMeRetrieved(List<IStatus> retweets)
        {
            fRaiser.OnRetweetsOfMeRetrieved(fPlugin, retweets);
        }

        public void OnPendingTweetCreated(IPendingTweet tweet)
        {
            fRaiser.OnPendingTweetCreated(fPlugin, tweet);
        }

        public void OnPendingTweetUpdated(List<IPendingTweet> tweets)
        {
            fRaiser.OnPendingTweetUpdated(fPlugin, tweets);
        }

        public void OnPendingTweetCancelled(IPendingTweet cancelledTweet)
        {
            fRaiser.OnPendingTweetCancelled(fPlugin, cancelledTweet);
        }

        /// <summary>
        /// A sent tweet carries both the pending entry and the resulting status, so listeners can
        /// match the queued item to what was published.
        /// </summary>
        public void OnPendingTweetSent(IPendingTweet tweet, Interface.Twitter.IStatus result)
        {
            fRaiser.OnPendingTweetSent(fPlugin, tweet, result);
        }

        public void OnPendingTweetFailed(IPendingTweet tweet)
        {
            fRaiser.OnPendingTweetFailed(fPlugin, tweet);
        }

        public void OnPendingDirectMessageCreated(IPendingDirectMessage message)
        {
            fRaiser.OnPendingDirectMessageCreated(fPlugin, message);
        }

        public void OnPendingDirectMessageUpdated(List<IPendingDirectMessage> messages)
        {
            fRaiser.OnPendingDirectMessageUpdated(fPlugin, messages);
        }

        public void OnPendingDirectMessageCancelled(IPendingDirectMessage cancelledMessage)
        {
            fRaiser.OnPendingDirectMessageCancelled(fPlugin, cancelledMessage);
        }

        /// <summary>
        /// Like a sent tweet, a sent message pairs the pending entry with the delivered message.
        /// </summary>
        public void OnPendingDirectMessageSent(IPendingDirectMessage message, IDirectMessage result)
        {
            fRaiser.OnPendingDirectMessageSent(fPlugin, message, result);
        }

        public void OnPendingDirectMessageFailed(IPendingDirectMessage message)
        {
            fRaiser.OnPendingDirectMessageFailed(fPlugin, message);
        }

        public void OnUserBlocked(IUser user)
        {
            fRaiser.OnUserBlocked(fPlugin, user);
        }

        public void OnUserUnblocked(IUser user)
        {
            fRaiser.OnUserUnblocked(fPlugin, user);
        }

        public void OnUserReportedForSpam(IUser user)
        {
            fRaiser.OnUserReportedForSpam(fPlugin, user);
        }

        /// <summary>
        /// This event has no payload, so listeners know only which plugin refreshed avatars.
        /// </summary>
        public void OnAvatarsUpdated()
        {
            fRaiser.OnAvatarsUpdated(fPlugin);
        }

        /// <summary>
        /// The name and data are passed as opaque values. Agreeing on their meaning is left to the
        /// plugin and its listeners.
        /// </summary>
        public void OnCustomEvent(string name, object data)
        {
            fRaiser.OnCustomEvent(fPlugin, name, data);
        }

        #region Private

        /// <summary>
        /// Both fields are assigned only in the constructor.
        /// </summary>
        private Interface.IPlugin fPlugin;
        private IEventRaiser fRaiser;

        #endregion
    }
}
