/*
 * Turns each call on the raiser interface into an immediate invocation of the matching event on
 * the same object, so the code that reports plugin activity and the code that listens for it share
 * one instance. Each On method reads its event's delegate and returns quietly when nobody has
 * subscribed. Otherwise it calls every subscriber in turn before returning. Nothing is queued and
 * no thread is switched, so a subscriber runs inside the reporting call and any exception it
 * throws comes back to the reporter.
 */
using System.Collections.Generic;
using Twaddle.Interface;
using static Twaddle.Interface.EventHandlers;
using Twaddle.Interface.Twitter;

namespace Twaddle.UI.Events
{
  /// <summary>
  /// Raises each event at once on the caller's thread, on its own events: like ASyncRaiser, it is
  /// its own event source.
  /// </summary>
  internal class SyncRaiser : IEventRaiser, IEventSource
  {
    public SyncRaiser(IEventSource aggregator) { }

    /// <summary>
    /// A null delegate means no handler is attached, and calling it anyway would throw a
    /// NullReferenceException, so the check makes raising an event with no listeners a no-op. If
    /// two handlers are attached, both run in the order they subscribed, and this method returns
    /// only after the second one finishes.
    /// </summary>
    public void OnStatusesRetrieved(IPlugin plugin, List<IStatus> statuses)
    {
      if (this.StatusesRetrieved != null)
        this.StatusesRetrieved(plugin, statuses);
    }

    /// <summary>
    /// The user and the list are handed through as they are, so every subscriber sees the same list
    /// object the caller passed. A change one handler makes to it is visible to the handlers after
    /// it and to the caller.
    /// </summary>
    public void OnStatusesForUserRetrieved(IPlugin plugin, IUser user, List<IStatus> statuses)
    {
      if (this.StatusesForUserRetrieved != null)
        this.StatusesForUserRetrieved(plugin, user, statuses);
    }

    /// <summary>
    /// If a handler throws, the handlers after it for this event do not run, and the exception
    /// surfaces in the caller of this method.
    /// </summary>
    public void OnStatusDeleted(IPlugin plugin, IStatus status)
    {
      if (this.StatusDeleted != null)
        this.StatusDeleted(plugin, status);
    }

    public void OnSentDirectMessagesRetrieved(IPlugin plugin, List<IDirectMessage> messages)
    {
      if (this.SentDirectMessagesRetrieved != null)
        this.SentDirectMessagesRetrieved(plugin, messages);
    }

    public void OnReceivedDirectMessagesRetrieved(IPlugin plugin, List<IDirectMessage> messages)
    {
      if (this.ReceivedDirectMessagesRetrieved != null)
        this.ReceivedDirectMessagesRetrieved(plugin, messages);
    }

    public void OnDirectMessageDeleted(IPlugin plugin, IDirectMessage message)
    {
      if (this.DirectMessageDeleted != null)
        this.DirectMessageDeleted(plugin, message);
    }

    public void OnFriendsListRetrieved(IPlugin plugin, List<IUserWithStatus> friends)
    {
      if (this.FriendsListRetrieved != null)
        this.FriendsListRetrieved(plugin, friends);
    }

    public void OnFriendFollowed(IPlugin plugin, IUser user)
    {
      if (this.FriendFollowed != null)
        this.FriendFollowed(plugin, user);
    }

    public void OnFriendUnfollowed(IPlugin plugin, IUser user)
    {
      if (this.FriendUnfollowed != null)
        this.FriendUnfollowed(plugin, user);
    }

    public void OnMentionsRetrieved(IPlugin plugin, List<IStatus> mentions)
    {
      if (this.MentionsRetrieved != null)
        this.MentionsRetrieved(plugin, mentions);
    }

    public void OnRetweetsToMeRetrieved(IPlugin plugin, List<IStatus> retweets)
    {
      if (this.RetweetsToMeRetrieved != null)
        this.RetweetsToMeRetrieved(plugin, retweets);
    }

    public void OnRetweetsByMeRetrieved(IPlugin plugin, List<IStatus> retweets)
    {
      if (this.RetweetsByMeRetrieved != null)
        this.RetweetsByMeRetrieved(plugin, retweets);
    }

    public void OnRetweetsOfMeRetrieved(IPlugin plugin, List<IStatus> retweets)
    {
      if (this.RetweetsOfMeRetrieved != null)
        this.RetweetsOfMeRetrieved(plugin, retweets);
    }

    public void OnPendingTweetCreated(IPlugin plugin, IPendingTweet tweet)
    {
      if (this.PendingTweetCreated != null)
        this.PendingTweetCreated(plugin, tweet);
    }

    /// <summary>
    /// Updates carry a list, while creation, cancellation, sending and failure each carry one
    /// pending tweet. The Sent variant also passes the resulting status, so a handler can pair the
    /// queued tweet with what was posted.
    /// </summary>
    public void OnPendingTweetUpdated(IPlugin plugin, List<IPendingTweet> tweets)
    {
      if (this.PendingTweetUpdated != null)
        this.PendingTweetUpdated(plugin, tweets);
    }

    public void OnPendingTweetCancelled(IPlugin plugin, IPendingTweet cancelledTweet)
    {
      if (this.PendingTweetCancelled != null)
        this.PendingTweetCancelled(plugin, cancelledTweet);
    }

    public void OnPendingTweetSent(IPlugin plugin, IPendingTweet tweet, IStatus result)
    {
      if (this.PendingTweetSent != null)
        this.PendingTweetSent(plugin, tweet, result);
    }

    public void OnPendingTweetFailed(IPlugin plugin, IPendingTweet tweet)
    {
      if (this.PendingTweetFailed != null)
        this.PendingTweetFailed(plugin, tweet);
    }

    public void OnPendingDirectMessageCreated(IPlugin plugin, IPendingDirectMessage message)
    {
      if (this.PendingDirectMessageCreated != null)
        this.PendingDirectMessageCreated(plugin, message);
    }

    public void OnPendingDirectMessageUpdated(IPlugin plugin, List<IPendingDirectMessage> messages)
    {
      if (this.PendingDirectMessageUpdated != null)
        this.PendingDirectMessageUpdated(plugin, messages);
    }

    public void OnPendingDirectMessageCancelled(IPlugin plugin, IPendingDirectMessage cancelledMessage)
    {
      if (this.PendingDirectMessageCancelled != null)
        this.PendingDirectMessageCancelled(plugin, cancelledMessage);
    }

    /// <summary>
    /// As with tweets, the sent message arrives together with the resulting direct message.
    /// </summary>
    public void OnPendingDirectMessageSent(IPlugin plugin, IPendingDirectMessage message, IDirectMessage result)
    {
      if (this.PendingDirectMessageSent != null)
        this.PendingDirectMessageSent(plugin, message, result);
    }

    public void OnPendingDirectMessageFailed(IPlugin plugin, IPendingDirectMessage message)
    {
      if (this.PendingDirectMessageFailed != null)
        this.PendingDirectMessageFailed(plugin, message);
    }

    public void OnUserBlocked(IPlugin plugin, IUser user)
    {
      if (this.UserBlocked != null)
        this.UserBlocked(plugin, user);
    }

    public void OnUserUnblocked(IPlugin plugin, IUser user)
    {
      if (this.UserUnblocked != null)
        this.UserUnblocked(plugin, user);
    }

    public void OnUserReportedForSpam(IPlugin plugin, IUser user)
    {
      if (this.UserReportedForSpam != null)
        this.UserReportedForSpam(plugin, user);
    }

    /// <summary>
    /// Only the plugin is passed, so subscribers learn that avatars changed but not which ones.
    /// </summary>
    public void OnAvatarsUpdated(IPlugin plugin)
    {
      if (this.AvatarsUpdated != null)
        this.AvatarsUpdated(plugin);
    }

    /// <summary>
    /// This class passes the name and payload through without checking them, so a null reaches
    /// handlers as it is and the subscribers decide what the payload means.
    /// </summary>
    public void OnCustomEvent(IPlugin plugin, string name, object data)
    {
      if (this.CustomEventRaised != null)
        this.CustomEventRaised(plugin, name, data);
    }

    #region IEventSource Members

    /// <summary>
    /// These are field-like events. Inside this class each name reads the backing delegate that the
    /// On methods test and invoke, while outside code can only add or remove handlers with += and
    /// -=.
    /// </summary>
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
    /// <summary>
    /// The handler type names start with On but the event names do not, so subscribers attach to
    /// UserBlocked, UserUnblocked and UserReportedForSpam.
    /// </summary>
    public event OnUserBlockedHandler UserBlocked;
    public event OnUserUnblockedHandler UserUnblocked;
    public event OnUserReportedForSpamHandler UserReportedForSpam;
    public event AvatarsUpdatedHandler AvatarsUpdated;
    /// <summary>
    /// OnCustomEvent raises this event, although the two names do not share the same stem.
    /// </summary>
    public event CustomEventHandler CustomEventRaised;
    #endregion
  }
}
