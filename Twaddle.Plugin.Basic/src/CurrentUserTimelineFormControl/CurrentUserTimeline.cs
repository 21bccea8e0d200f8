/*
 * Shows the signed-in user's own statuses in a status list, together with tweets that are still
 * being sent. Fetched statuses reach the list through PreloadCompleted, SetInitialStatuses and the
 * StatusesForUserRetrieved event, all handed to TimeLineUpdate. A newly created pending tweet gets
 * its own item at the top of the list and is tracked in fPendingItem. The pending-tweet events
 * change that item's state, and when the tweet is sent the item is swapped for the returned
 * status. Periodic redraws pulse the items still being sent, and are paused while a flick scroll
 * runs.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common;
using Twaddle.Common.Utilities;
using Twaddle.Common.Repository;
using Twaddle.Common.Relationship;
using Twaddle.Common.UI;
using Twaddle.Common.UI.Utilities;

namespace Twaddle.Plugin.Basic.CurrentUserTimelineFormControl
{
	public partial class CurrentUserTimeline : BaseTwaddleFormControl<IStatus>, IFormControl
	{
        /// <summary>
        /// Floor in milliseconds for the periodic redraw interval chosen in
        /// UpdateRedrawTimerInterval.
        /// </summary>
        private const int kRedrawInterval = 100; // 100ms
        private const int kMinimumItemQueueInterval = 100; // 100ms
        /// <summary>
        /// Turning point for the pulse step, also passed to each item's Pulse call as the maximum.
        /// </summary>
        private const int kMaxRedrawPulse = 5;
        private const int kSendThreshold = 200; // 200 milliseconds
        /// <summary>
        /// fRedrawPulseStep moves by fRedrawPulseOffset on each periodic redraw, and the offset
        /// flips sign once the step leaves 0..kMaxRedrawPulse. From 0 it runs 1, 2 ... 6, flips,
        /// falls 5 ... -1, flips again and climbs from 0.
        /// </summary>
        private int fRedrawPulseStep;
        private int fRedrawPulseOffset;
        /// <summary>
        /// Pending items now shown in the list, searched by tweet id in every pending-tweet
        /// handler. Its count widens the display limit in RemoveExcessItems, and while it is
        /// non-empty the redraw interval stays at its floor.
        /// </summary>
        private List<PendingStatusListControlItem> fPendingItem;
        private Timer fPending;
        /// <summary>
        /// Gets the full status back from the id kept in an item's tag, since list items carry only
        /// the id and timestamp.
        /// </summary>
        private ICache<long, IStatus> fStatusCache;

        public CurrentUserTimeline(IDependencyResolver resolver)
            : base(resolver)
        {
            fStatusCache = Resolver.Resolve<ICache<long, IStatus>>();
            // Creates ucTimeLine, so it has to run before any of the handler wiring below touches
            // the list.
            this.InitializeComponent();
            
            fPendingItem = new List<PendingStatusListControlItem>();

            // Periodic redraws are switched off when a flick scroll starts and back on when it
            // ends.
            ucTimeLine.FlickStarted += new IStatusListControlHandler.FlickStartedHandler(ucTimeLine_FlickStarted);
            ucTimeLine.FlickFinished += new IStatusListControlHandler.FlickFinishedHandler(ucTimeLine_FlickFinished);
            ucTimeLine.BackgroundResizeHandler = new NopBackgroundResizeHandler().BackgroundResizeHandler;
            fRedrawPulseStep = 0;
            fRedrawPulseOffset = 1;
            
            AppSettings.SettingsChanged += new AppSettingsHandlers.SettingsChangedHandler(AppSettings_SettingsChanged);
            Host.ScaleChanged += new GuiScaleInfoHandler.ScaleChangedHandler(Host_ScaleChanged);

            // Context menus go through MenuCreator, so pending items get menus for their pending
            // tweet while posted statuses fall through to the standard status menu.
            ucTimeLine.MenuCreator = new MenuCreator(MenuLocation.Context, Resolver, new StatusListControlMenuCreator<IStatus>(MenuLocation.Context, Resolver, this));

            PeriodicRedraw += new PeriodicRedrawHandler(CurrentUserTimeline_PeriodicRedraw);

            EventSource.StatusesForUserRetrieved += new EventHandlers.StatusesForUserRetrievedHandler(StatusesForUserRetrieved);
            EventSource.StatusDeleted += new EventHandlers.StatusDeletedHandler(StatusDeleted);
            // When called from another thread, each pending-tweet and avatar handler re-invokes
            // itself on the list's thread before it touches fPendingItem or the list.
            EventSource.PendingTweetCreated += new EventHandlers.PendingTweetCreatedHandler(PendingTweetCreated);
            EventSource.PendingTweetCancelled += new EventHandlers.PendingTweetCancelledHandler(PendingTweetCancelled);
            EventSource.PendingTweetFailed += new EventHandlers.PendingTweetFailedHandler(PendingTweetFailed);
            EventSource.PendingTweetSent += new EventHandlers.PendingTweetSentHandler(PendingTweetSent);
            EventSource.PendingTweetUpdated += new EventHandlers.PendingTweetUpdatedHandler(PendingTweetUpdated);
            EventSource.AvatarsUpdated += new EventHandlers.AvatarsUpdatedHandler(AvatarsUpdated);
        }

        public void SetInitialStatuses(List<IStatus> statuses)
        {
            TimeLineUpdate(ucTimeLine, statuses);
        }

        private void StatusesForUserRetrieved(IPlugin source, IUser user, IList<IStatus> statuses)
		{
            // Statuses for other users arrive on the same event and are ignored; only those whose
            // user id matches the signed-in user reach the list.
            if (user.Id == Resolver.Resolve<IUserInfo>().Id)
            {
                TimeLineUpdate(ucTimeLine, statuses);
            }
		}

        private void StatusDeleted(IPlugin source, IStatus status)
        {
            // The status is removed from the stored current-user timeline relationship before its
            // item is taken out of the list.
            RelationshipFactory.CurrentUserTimeLineStatusManager(Resolver.Resolve<IDatabaseFactory>()).Destroy(status);
            RemoveItemFromTimeLine(ucTimeLine, status);
        }

        private void ucTimeLine_FlickFinished(IStatusListControl sender)
        {
            AllowPeriodicRedraw = true;
        }

        private void ucTimeLine_FlickStarted(IStatusListControl sender)
        {
            AllowPeriodicRedraw = false;
        }

        private void AvatarDownloader_AvatarsRetrieved()
        {
            ucTimeLine.Invoke( (AnonymousDelegate) delegate() 
			{
                ucTimeLine.ReflowItems();
                ucTimeLine.DrawItems();
            });
        }

        private void AppSettings_SettingsChanged(string key, Type type, object oldValue)
        {
        }

        /// <summary>
        /// Advances the pulse step, then pulses only the items that are queued or being sent, so
        /// failed, waiting and offline items are drawn unchanged. A single DrawItems call repaints
        /// the list once all pulses are set.
        /// </summary>
        private void CurrentUserTimeline_PeriodicRedraw(IFormControl control)
        {
            fRedrawPulseStep += fRedrawPulseOffset;
            if (fRedrawPulseStep > kMaxRedrawPulse || fRedrawPulseStep < 0)
            {
                fRedrawPulseOffset = -fRedrawPulseOffset;
            }

            foreach (PendingStatusListControlItem pending in fPendingItem)
            {
                switch (pending.Tag.Status)
                {
                    case PendingItemInfo.State.Pending:
                    case PendingItemInfo.State.AttemptingSend:
                        pending.Pulse(fRedrawPulseStep, kMaxRedrawPulse);
                        break;
                }
            }
            ucTimeLine.DrawItems();
        }

        private void Host_ScaleChanged(IGuiScaleInfo sender)
        {
            if (ucTimeLine.InvokeRequired)
            {
                // Calls itself again through Invoke, so the reflow and the draw run on the list's
                // thread.
                ucTimeLine.Invoke((AnonymousDelegate) delegate() { Host_ScaleChanged(sender); });
                return;
            }

            ucTimeLine.ReflowItems();
            ucTimeLine.DrawItems();
        }

        /// <summary>
        /// Copies each updated tweet's send state and text onto its tracked item. Tweets without a
        /// tracked item are skipped. A PendingStatus outside the five cases leaves the state as it
        /// was, but the text is still updated.
        /// </summary>
        private void PendingTweetUpdated(IPlugin source, IList<IPendingTweet> tweets)
        {
            if (ucTimeLine.InvokeRequired)
            {
                ucTimeLine.Invoke((AnonymousDelegate)delegate() { PendingTweetUpdated(source, tweets); });
                return;
            }

            foreach (IPendingTweet tweet in tweets)
            {
                PendingStatusListControlItemFinder finder = new PendingStatusListControlItemFinder(tweet.Id);
                PendingStatusListControlItem pending = fPendingItem.Find(finder.MatchTag);
                if (pending != null)
                {
                    switch (tweet.Status)
                    {
                        case PendingStatus.Sending:
                            pending.Tag.Status = PendingItemInfo.State.AttemptingSend;
                            break;
                        case PendingStatus.Failed:
                            pending.Tag.Status = PendingItemInfo.State.FailedSend;
                            break;
                        // Offline maps to WaitingReachable; the other four cases keep their names.
                        case PendingStatus.Offline:
                            pending.Tag.Status = PendingItemInfo.State.WaitingReachable;
                            break;
                        case PendingStatus.Pending:
                            pending.Tag.Status = PendingItemInfo.State.Pending;
                            break;
                        case PendingStatus.Waiting:
                            pending.Tag.Status = PendingItemInfo.State.Waiting;
                            break;
                    }
                    // Both the shown text and the tag's copy are changed, so the two stay the
                    // same.
                    pending.Text = tweet.Content;
                    pending.Tag.Content = tweet.Content;
                }
            }
            ucTimeLine.DrawItems();
        }

        /// <summary>
        /// Swaps the pending item for the posted status. The tracked item is dropped from
        /// fPendingItem and from the list, then the returned status goes through TimeLineUpdate
        /// like any fetched one.
        /// </summary>
        private void PendingTweetSent(IPlugin source, IPendingTweet tweet, IStatus result)
        {
            if (ucTimeLine.InvokeRequired)
            {
                ucTimeLine.Invoke((AnonymousDelegate)delegate() { PendingTweetSent(source, tweet, result); });
                return;
            }

            PendingStatusListControlItemFinder finder = new PendingStatusListControlItemFinder(tweet.Id);
            PendingStatusListControlItem pending = fPendingItem.Find(finder.MatchTag);
            if (pending != null)
            {
                fPendingItem.Remove(pending);
                IStatusListControlItem item = ucTimeLine.FindFirst(finder.MatchItem);
                if (item != null)
                {
                    ucTimeLine.RemoveItem(item);
                }
            }
            
            // The returned status is added even when no tracked item matched the tweet id.
            List<IStatus> singleList = new List<IStatus>(1);
            singleList.Add(result);
            TimeLineUpdate(ucTimeLine, singleList);
        }

        /// <summary>
        /// Marks the item failed, so the periodic pulse stops animating it; unknown ids do nothing
        /// and cause no redraw.
        /// </summary>
        private void PendingTweetFailed(IPlugin source, IPendingTweet tweet)
        {
            if (ucTimeLine.InvokeRequired)
            {
                ucTimeLine.Invoke((AnonymousDelegate)delegate() { PendingTweetFailed(source, tweet); });
                return;
            }

            PendingStatusListControlItemFinder finder = new PendingStatusListControlItemFinder(tweet.Id);
            PendingStatusListControlItem failedTweet = fPendingItem.Find(finder.MatchTag);
            if (failedTweet != null)
            {
                failedTweet.Tag.Status = PendingItemInfo.State.FailedSend;
                ucTimeLine.DrawItems();
            }
        }

        /// <summary>
        /// Unlike PendingTweetSent, this searches for and removes the list item even when
        /// fPendingItem has no entry for the id, then reflows the list to close the gap.
        /// </summary>
        private void PendingTweetCancelled(IPlugin source, IPendingTweet cancelledTweet)
        {
            if (ucTimeLine.InvokeRequired)
            {
                ucTimeLine.Invoke((AnonymousDelegate)delegate() { PendingTweetCancelled(source, cancelledTweet); });
                return;
            }

            PendingStatusListControlItemFinder finder = new PendingStatusListControlItemFinder(cancelledTweet.Id);
            PendingStatusListControlItem pending = fPendingItem.Find(finder.MatchTag);
            if (pending != null)
            {
                fPendingItem.Remove(pending);
            }
            IStatusListControlItem item = ucTimeLine.FindFirst(finder.MatchItem);
            if (item != null)
            {
                ucTimeLine.RemoveItem(item);
            }
            ucTimeLine.ReflowItems();
            ucTimeLine.DrawItems();
        }

        /// <summary>
        /// Builds a pending item credited to the signed-in user, puts it at the top of the list,
        /// scrolls to it and starts tracking it.
        /// </summary>
        private void PendingTweetCreated(IPlugin source, IPendingTweet tweet)
        {
            if (ucTimeLine.InvokeRequired)
            {
                ucTimeLine.Invoke((AnonymousDelegate)
                    delegate() { PendingTweetCreated(source, tweet); });
                return;
            }

            List<OverlayIconInfo> attributes = new List<OverlayIconInfo>();
            if (tweet.InReplyToId != null && tweet.InReplyToId != -1)
            {
                attributes.Add(Status.ReplyAttribute());
            }
            IUserInfo user = Resolver.Resolve<IUserInfo>();
            PendingStatusListControlItem pending = new PendingStatusListControlItem(ucTimeLine, this, Host, 
                user.Id, user.ScreenName, tweet.Content, tweet.SendAt, new OverlayIconInfo[] { } )
                {
                    // A null reply id is stored in the tag as -1.
                    Tag = new PendingItemInfo(tweet.Id, tweet.Content, tweet.SendAt, tweet.InReplyToId == null ? -1 : (long) tweet.InReplyToId),
                };
            // The tag also keeps the tweet itself, which MenuCreator hands to the menu item
            // factory.
            pending.Tag.PendingTweet = tweet;
            ucTimeLine.AddItem(pending, 0);
            ucTimeLine.ReflowItems();
            ucTimeLine.ScrollToItem(pending);
            ucTimeLine.DrawItems();

            // The item is added to fPendingItem before UpdateRedrawTimerInterval runs, so the
            // count is non-zero and the interval drops to its 100 ms floor.
            fPendingItem.Add(pending);

            UpdateRedrawTimerInterval();
        }

        private void AvatarsUpdated(IPlugin source)
        {
            if (ucTimeLine.InvokeRequired)
            {
                ucTimeLine.Invoke((AnonymousDelegate) delegate() 
                {
                    AvatarsUpdated(source);
                });
                return;
            }

            ucTimeLine.ForceReflowItems();
            ucTimeLine.DrawItems();
        }

        /// <summary>
        /// Keeps at most the StatusesToDisplay setting plus one slot per pending item, trimming
        /// from the bottom. With 20 to display, 2 pending and 25 items, index 22 is removed three
        /// times, leaving 22. The list is reflowed only if an item was removed.
        /// </summary>
        protected override void RemoveExcessItems(IStatusListControl target)
        {
            int count = AppSettings.Get<int>("StatusesToDisplay", Constants.Default.StatusToDisplay);
            count += fPendingItem.Count;
            bool refresh = false;
            while (ucTimeLine.CountItems() > count)
            {
                ucTimeLine.RemoveItemAt(count);
                refresh = true;
            }
            if (refresh) 
            {
                ucTimeLine.ReflowItems();
            }
        }

        /// <summary>
        /// With pending items the interval stays at the 100 ms floor and recalc keeps its starting
        /// value. Otherwise the creation time of the top status, fetched through the cache from the
        /// first item's tag, goes to Time.RedrawInterval, which also sets recalc, and the result is
        /// floored at 100 ms.
        /// </summary>
        protected override void UpdateRedrawTimerInterval()
        {
            // Find the best recheck period, taking into account any items that are due to be resent
            int interval = kMinimumItemQueueInterval;
            int recalc = 9;
            if (fPendingItem.Count == 0)
            {
                // Stays DateTime.MinValue when the list is empty, when the top item has no
                // StatusListControlItemInfo tag, or when the cache holds no status for its id.
                DateTime updated = DateTime.MinValue;
                if (ucTimeLine.CountItems() > 0)
                {
                    ITaggedControl<StatusListControlItemInfo> item = ucTimeLine.ItemAt(0) as ITaggedControl<StatusListControlItemInfo>;
                    if (item != null)
                    {
                        IStatus status = fStatusCache.Fetch(item.Tag.Key);
                        if (status != null)
                        {
                            updated = status.CreatedAt;
                        }
                    }
                }
                interval = Math.Max(kMinimumItemQueueInterval, Twaddle.Common.UI.Utilities.Time.RedrawInterval(updated, out recalc));
            }
            PeriodicUpdateInterval = interval;
            PeriodicUpdateRecalcInterval = recalc;
        }

        private void UpdatePendingTimer()
        {
            // Find a message that's pending or waiting to be sent, take its send time - Now, 
            // or 100 ms minimum, and set the timer to go off at that point
            PendingStatusListControlItem earliest = fPendingItem.Find(delegate(PendingStatusListControlItem potential){ return potential.Tag.Status == PendingItemInfo.State.Waiting || potential.Tag.Status == PendingItemInfo.State.Pending; });

            if (earliest != null)
            {
                fPending.Interval = (int) Math.Max(Math.Abs(earliest.Tag.SendAt.Subtract(DateTime.Now).TotalMilliseconds), kMinimumItemQueueInterval);
                fPending.Enabled = true;
                return;
            }
            fPending.Enabled = false;
        }

        private void GeoTagPost(object state)
        {
        }

        protected override void OnGotFocus(EventArgs e)
        {
            ucTimeLine.Focus();
            base.OnGotFocus(e);
        }

        public override void Activate(bool applicationWide)
        {
            base.Activate(applicationWide);
            ucTimeLine.Focus();
        }

        #region BaseFormControl<Status> impl

        public override ITask RefreshTask()
        {
            // Returns a new task on each call; its Perform fetches and stores the user's statuses.
            return new Twaddle.Plugin.Basic.CurrentUserTimelineTask.Task(Resolver);
        }

        public override IPreloadTask PreloadTask()
        {
            return new PreloadTask(this.Resolver);
        }

        public override void PreloadCompleted(object result)
        {
            // The preload result is cast to List<IStatus>, so a result of any other type throws
            // InvalidCastException here.
            TimeLineUpdate(ucTimeLine, (List<IStatus>)result);
            base.PreloadCompleted(result);
        }

        #endregion

		#region IFormControl impl

        public override IDisposableImage Icon
        {
            get
            {
                using (IImageFactory imageFactory = Resolver.Resolve<IImageFactory>())
                {
                    return imageFactory.TransparentImage("iconbar\\yourtweets.png", PathBase.PluginDirectory);
                }
            }
        }

        public override System.Collections.Generic.ICollection<MenuItem> RightSoftKeyMenuItems()
        {
            // Builds the soft-key menu for the current selection on each call, using the same
            // pending-aware MenuCreator as the context menu.
            MenuCreator menuCreator = new MenuCreator(MenuLocation.SoftKey, Resolver, new StatusListControlMenuCreator<IStatus>(MenuLocation.SoftKey, Resolver, this));
            return menuCreator.Generate(ucTimeLine, ucTimeLine.SelectedItem);
        }

		public override string DisplayName
		{
			get
			{
				return "Your Tweets";
			}
		}

        public override UserControl UserControl
        {
            get { return this; }
        }

        #endregion

        protected override long IdForItem(IStatus item)
        {
            return item.Id;
        }

        protected override DateTime TimeStampForItem(IStatus item)
        {
            return item.CreatedAt;
        }

        /// <summary>
        /// Returns null for a status that has no user. The screen name has its HTML entities
        /// replaced, and the tag keeps only the id and creation time. DataForItem and
        /// FirstItemInList use that id to fetch the status back from the cache.
        /// </summary>
        protected override StatusListControlItem CreateItem(IStatusListControl target, IStatus data)
        {
            StatusListControlItem item = null;
            IUser user = data.User;
            if (user != null)
            {
                item = new StatusListControlItem(ucTimeLine, this, Host, 
                    user.Id, Twaddle.Common.Utilities.Text.ReplaceHTMLEntities(user.ScreenName), Status.Text(data), data.CreatedAt, Twaddle.Common.Utilities.Status.DetermineAttributes(data)
                    );
                item.Tag = new StatusListControlItemInfo(data.Id, data.CreatedAt);
            }
            return item;
        }

        /// <summary>
        /// Returns null when the list is empty, when the top item is not a StatusListControlItem,
        /// or when the cache no longer holds its status.
        /// </summary>
        protected override IStatus FirstItemInList()
        {
            IStatus status = null;
            if (ucTimeLine.CountItems() > 0)
            {
                StatusListControlItem item = ucTimeLine.ItemAt(0) as StatusListControlItem;
                if (item != null)
                {
                    status = fStatusCache.Fetch(item.Tag.Key);
                }
            }
            return status;
        }

        /// <summary>
        /// Does the same cache lookup for any item; items that are not a StatusListControlItem give
        /// null.
        /// </summary>
        public override IStatus DataForItem(IStatusListControl control, IStatusListControlItem item)
        {
            IStatus status = null;
            StatusListControlItem statusItem = item as StatusListControlItem;
            if (statusItem != null)
            {
                status = fStatusCache.Fetch(statusItem.Tag.Key);
            }
            return status;
        }

        protected override IStatusListControl StatusListControl
        {
            get { return ucTimeLine; }
        }

        /// <summary>
        /// Wraps another menu creator. Pending items get their menu from IMenuItemFactory for their
        /// pending tweet at this creator's location, and all other items are passed to the inner
        /// creator unchanged.
        /// </summary>
        private class MenuCreator : IStatusListControlMenuCreator
        {
            private MenuLocation fLocation;
            private IDependencyResolver fResolver;
            private IStatusListControlMenuCreator fInner;
            public MenuCreator(MenuLocation location, IDependencyResolver resolver, IStatusListControlMenuCreator inner)
            {
                fLocation = location;
                fResolver = resolver;
                fInner = inner;
            }

            public ICollection<MenuItem> Generate(IStatusListControl parent, IStatusListControlItem item)
            {
                ICollection<MenuItem> items = null;
                PendingStatusListControlItem pending = item as PendingStatusListControlItem;
                if (pending != null)
                {
                    items = fResolver.Resolve<IMenuItemFactory>().Items(fLocation, pending.Tag.PendingTweet);
                }
                else
                {
                    items = fInner.Generate(parent, item);
                }
                return items;
            }
        }
    }
}
