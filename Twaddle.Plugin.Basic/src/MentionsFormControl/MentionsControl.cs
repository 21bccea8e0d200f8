/*
 * Shows mentions as a list of status items, filled through the base class's TimeLineUpdate from a
 * preload result, an explicit initial list, or mentions retrieved by the event source. Each item
 * carries only its status id and time in its Tag. The full status is looked up in a shared status
 * cache when DataForItem or FirstItemInList is called. Retrieved mentions also re-enable
 * refreshing on the host, and a change to the StatusesToDisplay setting trims the list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Twaddle.Common.UI;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Utilities;
using Twaddle.Common.Repository;

namespace Twaddle.Plugin.Basic.MentionsFormControl
{
    public partial class Mentions : BaseTwaddleFormControl<IStatus>, IFormControl
    {
        private const int kRedrawInterval = 100;
        private const int kMinimumItemQueueInterval = 100;
        /// <summary>
        /// A shared status cache, resolved once. It maps each item's Tag key back to its full
        /// status.
        /// </summary>
        private ICache<long, IStatus> fStatusCache;

        public Mentions(IDependencyResolver resolver)
            : base(resolver)
        {
            // Resolved before InitializeComponent and before any handler is attached, so it is
            // ready when the first event arrives.
            fStatusCache = Resolver.Resolve<ICache<long, IStatus>>();

            InitializeComponent();

            // Flick scrolling suspends periodic redraws until the flick finishes.
            ucTimeLine.FlickStarted += new IStatusListControlHandler.FlickStartedHandler(ucTimeLine_FlickStarted);
            ucTimeLine.FlickFinished += new IStatusListControlHandler.FlickFinishedHandler(ucTimeLine_FlickFinished);
            ucTimeLine.BackgroundResizeHandler = new IStatusListControlHandler.BackgroundResizeHandler(new NopBackgroundResizeHandler().BackgroundResizeHandler);

            // Settings changes are watched so the list can be trimmed when the display count
            // setting changes.
            AppSettings.SettingsChanged += new AppSettingsHandlers.SettingsChangedHandler(AppSettings_SettingsChanged);
            PeriodicRedraw += new PeriodicRedrawHandler(Mentions_PeriodicRedraw);
            EventSource.MentionsRetrieved += new EventHandlers.MentionsRetrievedHandler(MentionsRetrieved);
            Host.ScaleChanged += new GuiScaleInfoHandler.ScaleChangedHandler(Host_ScaleChanged);

            ucTimeLine.MenuCreator = new StatusListControlMenuCreator<IStatus>(MenuLocation.Context, Resolver, this);
        }

        public void SetInitialStatuses(List<IStatus> statuses)
        {
            TimeLineUpdate(ucTimeLine, statuses);
        }

        private void MentionsRetrieved(IPlugin source, IList<IStatus> mentions)
        {
            TimeLineUpdate(ucTimeLine, mentions);            

            // Once mentions arrive, CanRefresh is set, and the host's AllowRefresh is set to
            // match.
            CanRefresh = true;
            Host.AllowRefresh = CanRefresh;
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
            ucTimeLine.Invoke(new AnonymousDelegate(() =>
                {
                    ucTimeLine.ReflowItems();
                    ucTimeLine.DrawItems();
                }));
        }
        
        private void AppSettings_SettingsChanged(string key, Type type, object oldValue)
        {
            // A change to StatusesToDisplay calls RemoveExcessItems on the list. Every other key
            // falls to the default case and does nothing.
            switch (key)
            {
                case "StatusesToDisplay":
                    RemoveExcessItems(ucTimeLine);
                    break;

                default:
                    break;
            }
        }

        private void Host_ScaleChanged(IGuiScaleInfo sender)
        {
            // Off the UI thread, this method re-runs itself synchronously through Invoke and
            // returns, so the reflow only happens on the UI thread.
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

        void Mentions_PeriodicRedraw(IFormControl control)
        {
            // Periodic ticks redraw without reflowing. The flick handlers switch these ticks via
            // AllowPeriodicRedraw.
            ucTimeLine.DrawItems();
        }

        private void AvatarsUpdated(IPlugin source)
        {
            if (ucTimeLine.InvokeRequired)
            {
                ucTimeLine.Invoke(new AnonymousDelegate(() => AvatarsUpdated(source)));
                return;
            }

            // ForceReflowItems is used here, unlike the ReflowItems call on the scale-change path.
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

        public override Twaddle.Interface.ITask RefreshTask()
        {
            return new Twaddle.Plugin.Basic.MentionsTask.Task(Resolver);
        }

        public override IPreloadTask PreloadTask()
        {
            // Returns the PreloadTask of this control's namespace, built with the same resolver.
            return new PreloadTask(Resolver);
        }

        public override void PreloadCompleted(object result)
        {
            // The preload result must be a List<IStatus>. Any other non-null type throws
            // InvalidCastException at this cast.
            TimeLineUpdate(ucTimeLine, (List<IStatus>)result);
            base.PreloadCompleted(result);
        }

        public override IDisposableImage Icon
        {
            get
            {
                // The factory is disposed once the image is built. The returned image is not
                // disposed here, and a new one is created on every get.
                using (var factory = Resolver.Resolve<IImageFactory>())
                {
                    return factory.TransparentImage("iconbar\\mentions.png", PathBase.PluginDirectory);
                }
            }
        }

        public override string DisplayName
        {
            get
            {
                return "@Replies";
            }
        }

        public override System.Windows.Forms.UserControl UserControl
        {
            get
            {
                // This instance is returned as the user control.
                return this;
            }
        }

        #endregion

        #region BaseTwaddleFormControl overrides

        /// <summary>
        /// Id and CreatedAt supply the id and timestamp that the base class asks for, for each
        /// mention.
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

            // A mention whose status has no user yields null instead of an item.
            if (status.User != null)
            {
                // The screen name has HTML entities replaced; for example, "&amp;" is shown as
                // "&".
                result = new StatusListControlItem(ucTimeLine, this, Host, status.User.Id, Twaddle.Common.Utilities.Text.ReplaceHTMLEntities(status.User.ScreenName), 
                                                   Status.Text(status), status.CreatedAt, Status.DetermineAttributes(status));
                // The Tag holds only the status id and time. FirstItemInList and DataForItem use
                // it to fetch the status from the cache.
                result.Tag = new StatusListControlItemInfo(status.Id, status.CreatedAt);
            }

            return result;
        }

        protected override IStatus FirstItemInList()
        {
            IStatus result = null;

            if (ucTimeLine.CountItems() > 0)
            {
                // The first item must be a StatusListControlItem, since the as-cast result is
                // dereferenced without a check.
                result = fStatusCache.Fetch((ucTimeLine.ItemAt(0) as StatusListControlItem).Tag.Key);
            }

            return result;
        }

        public override IStatus DataForItem(IStatusListControl control, IStatusListControlItem item)
        {
            IStatus data = null;

            // An item of another type, or a null item, gives null data instead of throwing.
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
