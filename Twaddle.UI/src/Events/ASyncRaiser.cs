/*
 * Hands every raise request to the command queue as a command that invokes the matching event,
 * instead of calling subscribers during the request itself. Every On-method follows the same
 * steps. It returns at once when its event has no subscribers. Otherwise it resolves the command
 * queue from the container and queues a delegate that invokes the event with the captured
 * arguments. Each command is queued with data 0 and three private callbacks whose bodies are
 * empty, so nothing here reacts to how a queued invocation ends. Producers call the On-methods and
 * subscribers attach to the events of the same instance.
 */
using System;
using System.Collections.Generic;
using Twaddle.Interface;
using OpenNETCF.ComponentModel;
using OpenNETCF;
using Twaddle.Interface.Twitter;
using static Twaddle.Interface.EventHandlers;
using Twaddle.UI.Utilities;
using Twaddle.UI.MiniDI;

namespace Twaddle.UI.Events
{
    /// <summary>
    /// Raises events of all kinds on a background thread
    /// </summary>
    internal class ASyncRaiser : IEventRaiser, IEventSource, IDependency
    {
        #region IEventRaiser Members

        /// <summary>
        /// The early return means no queue is resolved and no command is queued when nobody
        /// listens. Otherwise the delegate captures the statuses list by reference, so handlers
        /// later receive the very list object the caller passed, including any changes the caller
        /// makes before the command runs.
        /// </summary>
        public void OnStatusesRetrieved(IPlugin plugin, List<IStatus> statuses)
        {
            if (StatusesRetrieved == null) return;
            
            // The queue is looked up on every call rather than kept in a field, so whatever the
            // container resolves at that moment receives the command.
            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            // The int type argument matches the int data value 0 and the int-typed callbacks
            // passed after the delegate. The delegate itself closes over plugin and statuses.
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                // The event field is read again when the delegate runs, so the handlers invoked
                // are the ones subscribed at run time, not at queue time.
                this.StatusesRetrieved(plugin, statuses);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// The same steps with three captured values. The user and statuses are passed through
        /// unchanged, so keeping them paired is left to the caller.
        /// </summary>
        public void OnStatusesForUserRetrieved(IPlugin plugin, IUser user, List<IStatus> statuses)
        {
            if (StatusesForUserRetrieved == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.StatusesForUserRetrieved(plugin, user, statuses);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// A single deleted status is forwarded without any check, so a null status reaches
        /// handlers as it is.
        /// </summary>
        public void OnStatusDeleted(IPlugin plugin, IStatus status)
        {
            if (StatusDeleted == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.StatusDeleted(plugin, status);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// Sent and received direct message lists travel through separate events, so a subscriber
        /// that wants both must attach to both.
        /// </summary>
        public void OnSentDirectMessagesRetrieved(IPlugin plugin, List<IDirectMessage> messages)
        {
            if (SentDirectMessagesRetrieved == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.SentDirectMessagesRetrieved(plugin, messages);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// Mirrors OnSentDirectMessagesRetrieved but tests and raises the received event, so each
        /// direction queues only when it has its own listeners.
        /// </summary>
        public void OnReceivedDirectMessagesRetrieved(IPlugin plugin, List<IDirectMessage> messages)
        {
            if (ReceivedDirectMessagesRetrieved == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.ReceivedDirectMessagesRetrieved(plugin, messages);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// One deleted message is captured and forwarded, in the same way as OnStatusDeleted.
        /// </summary>
        public void OnDirectMessageDeleted(IPlugin plugin, IDirectMessage message)
        {
            if (DirectMessageDeleted == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.DirectMessageDeleted(plugin, message);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// The friends list items carry a user with a status. The list is forwarded as is, with no
        /// copying or filtering.
        /// </summary>
        public void OnFriendsListRetrieved(IPlugin plugin, List<IUserWithStatus> friends)
        {
            if (FriendsListRetrieved == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.FriendsListRetrieved(plugin, friends);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// Follow and unfollow are separate events with separate null checks, so listening to one
        /// does not cause the other to be queued.
        /// </summary>
        public void OnFriendFollowed(IPlugin plugin, IUser user)
        {
            if (FriendFollowed == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.FriendFollowed(plugin, user);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// Same shape as OnFriendFollowed, raising the unfollow event instead.
        /// </summary>
        public void OnFriendUnfollowed(IPlugin plugin, IUser user)
        {
            if (FriendUnfollowed == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.FriendUnfollowed(plugin, user);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// Mentions arrive as a plain status list and are raised on their own event, apart from
        /// StatusesRetrieved.
        /// </summary>
        public void OnMentionsRetrieved(IPlugin plugin, List<IStatus> mentions)
        {
            if (MentionsRetrieved == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.MentionsRetrieved(plugin, mentions);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// The three retweet methods differ only in which event they test and raise. If only
        /// RetweetsByMe has subscribers, for example, only OnRetweetsByMeRetrieved queues anything.
        /// </summary>
        public void OnRetweetsToMeRetrieved(IPlugin plugin, List<IStatus> retweets)
        {
            if (RetweetsToMeRetrieved == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.RetweetsToMeRetrieved(plugin, retweets);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// Same steps as OnRetweetsToMeRetrieved, for the by-me list.
        /// </summary>
        public void OnRetweetsByMeRetrieved(IPlugin plugin, List<IStatus> retweets)
        {
            if (RetweetsByMeRetrieved == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.RetweetsByMeRetrieved(plugin, retweets);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// Same steps again, for the of-me list.
        /// </summary>
        public void OnRetweetsOfMeRetrieved(IPlugin plugin, List<IStatus> retweets)
        {
            if (RetweetsOfMeRetrieved == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.RetweetsOfMeRetrieved(plugin, retweets);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// The pending tweet lifecycle is split over five events: created, updated, cancelled, sent
        /// and failed. Created carries a single tweet.
        /// </summary>
        public void OnPendingTweetCreated(IPlugin plugin, IPendingTweet tweet)
        {
            if (PendingTweetCreated == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.PendingTweetCreated(plugin, tweet);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// Unlike the other pending tweet methods, this one forwards a list, so one raise can
        /// report several updated tweets at once.
        /// </summary>
        public void OnPendingTweetUpdated(IPlugin plugin, List<IPendingTweet> tweets)
        {
            if (PendingTweetUpdated == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.PendingTweetUpdated(plugin, tweets);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// The cancelled tweet is captured and forwarded as given.
        /// </summary>
        public void OnPendingTweetCancelled(IPlugin plugin, IPendingTweet cancelledTweet)
        {
            if (PendingTweetCancelled == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.PendingTweetCancelled(plugin, cancelledTweet);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// The check uses this.PendingTweetSent, which is the same event field the other methods
        /// test without the prefix. The result status is forwarded alongside the pending tweet it
        /// came from.
        /// </summary>
        public void OnPendingTweetSent(IPlugin plugin, IPendingTweet tweet, IStatus result)
        {
            if (this.PendingTweetSent == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.PendingTweetSent(plugin, tweet, result);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// A failed tweet is raised with no error detail. Handlers get only the plugin and the
        /// tweet.
        /// </summary>
        public void OnPendingTweetFailed(IPlugin plugin, IPendingTweet tweet)
        {
            if (PendingTweetFailed == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.PendingTweetFailed(plugin, tweet);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// The pending direct message methods mirror the pending tweet ones, one event per
        /// lifecycle step.
        /// </summary>
        public void OnPendingDirectMessageCreated(IPlugin plugin, IPendingDirectMessage message)
        {
            if (PendingDirectMessageCreated == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.PendingDirectMessageCreated(plugin, message);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// Like OnPendingTweetUpdated, this takes a list, so several updated messages share one
        /// command.
        /// </summary>
        public void OnPendingDirectMessageUpdated(IPlugin plugin, List<IPendingDirectMessage> messages)
        {
            if (PendingDirectMessageUpdated == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.PendingDirectMessageUpdated(plugin, messages);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        public void OnPendingDirectMessageCancelled(IPlugin plugin, IPendingDirectMessage cancelledMessage)
        {
            if (PendingDirectMessageCancelled == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.PendingDirectMessageCancelled(plugin, cancelledMessage);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// The sent direct message result is captured together with the pending message and
        /// forwarded as a pair.
        /// </summary>
        public void OnPendingDirectMessageSent(IPlugin plugin, IPendingDirectMessage message, IDirectMessage result)
        {
            if (PendingDirectMessageSent == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.PendingDirectMessageSent(plugin, message, result);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        public void OnPendingDirectMessageFailed(IPlugin plugin, IPendingDirectMessage message)
        {
            if (PendingDirectMessageFailed == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.PendingDirectMessageFailed(plugin, message);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// The block, unblock and spam-report methods each capture just the plugin and the user.
        /// </summary>
        public void OnUserBlocked(IPlugin plugin, IUser user)
        {
            if (UserBlocked == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.UserBlocked(plugin, user);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        public void OnUserUnblocked(IPlugin plugin, IUser user)
        {
            if (UserUnblocked == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.UserUnblocked(plugin, user);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// Reporting for spam has its own event, separate from UserBlocked, so subscribers to one
        /// are not notified of the other.
        /// </summary>
        public void OnUserReportedForSpam(IPlugin plugin, IUser user)
        {
            if (UserReportedForSpam == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.UserReportedForSpam(plugin, user);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// Only the plugin is captured. Handlers are told that avatars changed, but not which ones.
        /// </summary>
        public void OnAvatarsUpdated(IPlugin plugin)
        {
            if (AvatarsUpdated == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.AvatarsUpdated(plugin);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        /// <summary>
        /// The name and data are forwarded untouched. Because data is typed object, handlers must
        /// cast it themselves and must agree with the caller on what each name carries.
        /// </summary>
        public void OnCustomEvent(IPlugin plugin, string name, object data)
        {
            if (CustomEventRaised == null) return;

            ICommandQueue queue = Container.Resolver.Resolve<ICommandQueue>();
            queue.Queue(new BackgroundDelegateCommand<int>(delegate()
            {
                this.CustomEventRaised(plugin, name, data);
            }), 0, SuccessHandler, FailHandler, ExceptionHandler);
        }

        #endregion

        #region IEventSource Members

        /// <summary>
        /// These are field-like events. Inside this class each name refers to its backing delegate,
        /// which is why the On-methods can test it against null and invoke it directly. Outside
        /// code can only add or remove handlers.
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
        /// These three use delegate types whose names begin with On, unlike the rest, but they are
        /// raised in the same way by the matching On-methods above.
        /// </summary>
        public event OnUserBlockedHandler UserBlocked;
        public event OnUserUnblockedHandler UserUnblocked;
        public event OnUserReportedForSpamHandler UserReportedForSpam;
        public event AvatarsUpdatedHandler AvatarsUpdated;
        /// <summary>
        /// Raised by OnCustomEvent. Its handler receives the name and object payload in addition to
        /// the plugin.
        /// </summary>
        public event CustomEventHandler CustomEventRaised;

        #endregion

        /// <summary>
        /// Passed as the success callback of every Queue call. Its parameters are the command, the
        /// data value 0 and an int result. The empty body means a finished invocation triggers no
        /// follow-up.
        /// </summary>
        private void SuccessHandler(ICommand<int> command, int data, int result)
        { }

        /// <summary>
        /// The failure callback receives only the command and its data value, and with an empty
        /// body nothing here responds when the queue reports a failure.
        /// </summary>
        private void FailHandler(ICommand<int> command, int data)
        { }

        /// <summary>
        /// The exception callback receives whatever exception the queue reports for a command. With
        /// an empty body, nothing here logs it or rethrows it.
        /// </summary>
        private void ExceptionHandler(ICommand<int> command, int data, Exception ex)
        { }
    }
}
