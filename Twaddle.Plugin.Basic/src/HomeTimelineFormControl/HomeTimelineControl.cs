/*
 * Shows the home timeline as a list of status items. The list is filled through the base class's
 * TimeLineUpdate from a preload result, an explicit initial list, and event-source notices for
 * retrieved statuses and sent pending tweets. Deleted statuses are removed from the
 * friend-timeline store and from the list. Each item keeps only its status id and time in its Tag,
 * and the full status is fetched back from a shared cache. The scale-change and avatar handlers
 * marshal onto the UI thread before they touch the list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Twaddle.Common.UI;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Utilities;
using Twaddle.Common.Repository;
using Twaddle.Common.Relationship;

namespace Twaddle.Plugin.Basic.HomeTimelineFormControl
{
    public partial class HomeTimeline : BaseTwaddleFormControl<IStatus>, IFormControl
    {
        private const int kRedrawInterval = 100;
        private const int kMinimumItemQueueInterval = 100;
        /// <summary>
        /// A shared status cache, resolved once. List items are turned back into statuses by
        /// looking up their Tag key here.
        /// </summary>
        private ICache<long, IStatus> fStatusCache;

        public HomeTimeline(IDependencyResolver resolver)
            : base(resolver)
        {
            // Resolved before InitializeComponent and before any handler is attached, so it exists
            // by the time any event arrives.
            fStatusCache = Resolver.Resolve<ICache<long, IStatus>>();

            InitializeComponent();

            // Periodic redraws are switched off while a flick scroll runs and switched back on
            // when it ends.
            ucTimeLine.FlickStarted += new IStatusListControlHandler.FlickStartedHandler(ucTimeLine_FlickStarted);
            ucTimeLine.FlickFinished += new IStatusListControlHandler.FlickFinishedHandler(ucTimeLine_FlickFinished);
            ucTimeLine.BackgroundResizeHandler = new IStatusListControlHandler.BackgroundResizeHandler(new NopBackgroundResizeHandler().BackgroundResizeHandler);

            PeriodicRedraw += new PeriodicRedrawHandler(HomeTimeline_PeriodicRedraw);
            Host.ScaleChanged += new GuiScaleInfoHandler.ScaleChangedHandler(Host_ScaleChanged);

            ucTimeLine.MenuCreator = new StatusListControlMenuCreator<IStatus>(MenuLocation.Context, Resolver, this);

            // Event-source subscriptions come last, after the list, menu creator and cache are in
            // place.
            EventSource.StatusesRetrieved += new EventHandlers.StatusesRetrievedHandler(StatusesRetrieved);
            EventSource.AvatarsUpdated += new EventHandlers.AvatarsUpdatedHandler(AvatarsUpdated);
            EventSource.PendingTweetSent += new EventHandlers.PendingTweetSentHandler(PendingTweetSent);
            EventSource.StatusDeleted += new EventHandlers.StatusDeletedHandler(StatusDeleted);
        }

        public void SetInitialStatuses(List<IStatus> statuses)
        {
            TimeLineUpdate(ucTimeLine, statuses);
        }

        private void StatusesRetrieved(IPlugin source, IList<IStatus> statuses)
        {
            TimeLineUpdate(ucTimeLine, statuses);
        }

        private void PendingTweetSent(IPlugin source, IPendingTweet tweet, IStatus result)
        {
            // A sent tweet arrives as one status, so it is wrapped in a one-element list and goes
            // through the same TimeLineUpdate path as bulk retrievals.
            List<IStatus> statuses = new List<IStatus>(1);
            statuses.Add(result);

            TimeLineUpdate(ucTimeLine, statuses);
        }

        private void StatusDeleted(IPlugin source, IStatus status)
        {
            // The status is destroyed in the friend-timeline store and then removed from the
            // visible list. A database factory is resolved on every deletion.
            RelationshipFactory.FriendTimeLineStatusManager(Resolver.Resolve<IDatabaseFactory>()).Destroy(status);
            RemoveItemFromTimeLine(ucTimeLine, status);
        }

        void ucTimeLine_FlickFinished(IStatusListControl sender)
        {
            AllowPeriodicRedraw = true;
        }

        void ucTimeLine_FlickStarted(IStatusListControl sender)
        {
            AllowPeriodicRedraw = false;
        }

        void AvatarDownloader_AvatarsRetrieved()
        {
            ucTimeLine.Invoke(new AnonymousDelegate(() => 
                { 
                    ucTimeLine.ReflowItems();
                    ucTimeLine.DrawItems();
                }));
        }

        private void AppSettings_SettingsChanged(string key, Type type, object oldValue)
        {
        }

        void Host_ScaleChanged(IGuiScaleInfo sender)
        {
            // Off the UI thread, this method is re-run synchronously on the UI thread through
            // Invoke, and this call returns. The reflow below therefore only runs on the UI
            // thread.
            if (ucTimeLine.InvokeRequired)
            {
                ucTimeLine.Invoke(new AnonymousDelegate(() => Host_ScaleChanged(sender)));
                return;
            }

            // Items are reflowed before drawing so that the redraw uses the layout for the new
            // scale.
            ucTimeLine.ReflowItems();
            ucTimeLine.DrawItems();
        }

        void HomeTimeline_PeriodicRedraw(IFormControl control)
        {
            ucTimeLine.DrawItems();
        }

        private void AvatarsUpdated(IPlugin source)
        {
            if (ucTimeLine.InvokeRequired)
            {
                ucTimeLine.Invoke(new AnonymousDelegate(() => AvatarsUpdated(source)));
                return;
            }

            // Avatar updates use ForceReflowItems, while the scale-change path uses ReflowItems.
            ucTimeLine.ForceReflowItems();
            ucTimeLine.DrawItems();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // Focus is handed on to the list before the base handler runs.
            ucTimeLine.Focus();
            base.OnGotFocus(e);
        }

        #region IFormControl implementation

        public override void Activate(bool applicationWide)
        {
            base.Activate(applicationWide);
            ucTimeLine.Focus();
        }

        public override string DisplayName
        {
            get
            {
                return "Timeline";
            }
        }

        public override Twaddle.Interface.ITask RefreshTask()
        {
            return new Twaddle.Plugin.Basic.HomeTimelineTask.Task(Resolver);
        }

        public override IPreloadTask PreloadTask()
        {
            // Returns the PreloadTask of this namespace. It reads up to the configured
            // StatusesToDisplay count of friends-timeline statuses.
            return new PreloadTask(Resolver);
        }

        public override void PreloadCompleted(object result)
        {
            // The preload result is cast straight to List<IStatus>. Any other non-null type throws
            // InvalidCastException here.
            TimeLineUpdate(ucTimeLine, (List<IStatus>)result);

            base.PreloadCompleted(result);
        }

        public override IDisposableImage Icon
        {
            get
            {
                // The factory is disposed as soon as the image is built. The returned image is not
                // disposed here, and a new one is created on every get.
                using (var factory = Resolver.Resolve<IImageFactory>())
                {
                    return factory.TransparentImage("IconBar\\timeline.png", PathBase.PluginDirectory);
                }
            }
        }

        #endregion

        #region BaseTwaddleFormControl overrides

        /// <summary>
        /// Id and CreatedAt supply the id and timestamp that the base class asks for, for each
        /// status.
        /// </summary>
        protected override long IdForItem(IStatus item)
        {
            return item.Id;
        }

        protected override DateTime TimeStampForItem(IStatus item)
        {
            return item.CreatedAt;
        }

        protected override StatusListControlItem CreateItem(IStatusListControl target, IStatus status)
        {
            StatusListControlItem result = null;

            // A status with no user yields null instead of an item.
            if (status.User != null)
            {
                // The screen name has HTML entities replaced before display; for example, "&amp;"
                // becomes "&".
                result = new StatusListControlItem(ucTimeLine, this, Host, status.User.Id, Twaddle.Common.Utilities.Text.ReplaceHTMLEntities(status.User.ScreenName), 
                                                   Status.Text(status), status.CreatedAt, Status.DetermineAttributes(status));
                // Only the status id and time are stored on the item. DataForItem and
                // FirstItemInList depend on this Tag to fetch the full status from the cache.
                result.Tag = new StatusListControlItemInfo(status.Id, status.CreatedAt);
            }

            return result;
        }

        protected override IStatus FirstItemInList()
        {
            IStatus result = null;

            if (ucTimeLine.CountItems() > 0)
            {
                // The first item must be a StatusListControlItem, because the as-cast result is
                // dereferenced without a check.
                result = fStatusCache.Fetch((ucTimeLine.ItemAt(0) as StatusListControlItem).Tag.Key);
            }

            return result;
        }

        public override IStatus DataForItem(IStatusListControl control, IStatusListControlItem item)
        {
            IStatus data = null;

            // An item of any other type, or a null item, gives null data instead of throwing.
            StatusListControlItem slItem = item as StatusListControlItem;
            if (slItem != null)
            {
                data = fStatusCache.Fetch(slItem.Tag.Key);
            }

            return data;
        }

        protected override IStatusListControl StatusListControl
        {
            get { return ucTimeLine; }
        }

        #endregion
    }
}
