namespace Twaddle.Common.UI
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using Contracts = System.Diagnostics.Contracts;
    using Twaddle.Common.UI.ListControlItem;
    using Twaddle.Common.UI.Utilities;
    using Twaddle.Interface;
    using Twaddle.Interface.Twitter;
    using Timer = System.Windows.Forms.Timer;
    
    /// <summary>
    /// Base screen for a timeline: merges new items without duplicates, keeps them sorted and
    /// capped, and redraws on a timer whose interval follows the age of the newest item.
    /// </summary>
    public abstract class BaseTwaddleFormControl<T> : UserControl, IFormControl, IIconRepository
        where T: class
    {
        public delegate void PeriodicRedrawHandler(IFormControl control);
        public event PeriodicRedrawHandler PeriodicRedraw;

        private const int kRedrawInterval = 100;

        private bool fVisible;
        private bool fCanRefresh;
        private bool fIsRefreshing;
        private int fRedrawRecalc;
        private Timer fRedraw;
        private IDependencyResolver fResolver;
        private IAppSettings fAppSettings;
        private IFormControlHost fHost;
        private IEventSource fSource;
        private IEventSink fSink;
        private IImageFactory fImageFactory;

        protected abstract StatusListControlItem CreateItem(IStatusListControl target, T data);
        protected abstract T FirstItemInList();
        protected abstract long IdForItem(T item);
        protected abstract DateTime TimeStampForItem(T item);
        public abstract T DataForItem(IStatusListControl control, IStatusListControlItem item);

        protected abstract IStatusListControl StatusListControl { get; }

        public BaseTwaddleFormControl(IDependencyResolver resolver)
        {
            fResolver = resolver;
            fHost = resolver.Resolve<IFormControlHost>();
            fSource = resolver.Resolve<IEventSource>();
            fSink = resolver.Resolve<IEventSink>();
            fAppSettings = resolver.Resolve<IAppSettings>();
            fCanRefresh = true;
            fIsRefreshing = false;

            fImageFactory = this.Resolver.Resolve<IImageFactory>("DefaultAvatarWhenNotFound");

            fRedraw = new Timer();
            // Adds to the timer's default interval rather than replacing it.
            fRedraw.Interval += kRedrawInterval;
            fRedraw.Tick += new EventHandler(fRedraw_Tick);

            fRedraw.Enabled = false;
        }

        /// <summary>
        /// The view's controls get their windows as they are added, as on the device, each inside
        /// the view's own window, which is made first. Under Mono a hidden control has none until it
        /// is shown, and its InvokeRequired then answers false on every thread, so a hidden view
        /// would lay out and measure text on the threads its data arrives on, beside the UI thread's
        /// drawing; and a window made before its parent's stays outside the view.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            IntPtr handle = this.Handle;
            handle = e.Control.Handle;
        }

        protected IDependencyResolver Resolver { get { return fResolver; } }
        protected IAppSettings AppSettings { get { return fAppSettings; } }
        protected IFormControlHost Host { get { return fHost; } }
        protected IEventSource EventSource { get { return fSource; } }
        protected IEventSink EventSink { get { return fSink; } }
        
        protected bool IsVisible
        {
            get { return fVisible;  }
            set { fVisible = value; }
        }

        protected bool AllowPeriodicRedraw
        {
            get { return fRedraw.Enabled; }
            set { fRedraw.Enabled = value; }
        }

        protected int PeriodicUpdateInterval
        {
            get { return fRedraw.Interval; }
            set { fRedraw.Interval = value; }
        }

        /// <summary>
        /// This is the number of times the screen will be redrawn
        /// before the update interval needs to be recalculated.
        /// </summary>
        protected int PeriodicUpdateRecalcInterval
        {
            get { return fRedrawRecalc; }
            set { fRedrawRecalc = value; }
        }
        
        /// <summary>
        /// Skips any item whose id and timestamp already appear in the list, so repeated fetches do
        /// not duplicate entries.
        /// </summary>
        protected virtual void TimeLineUpdate(IStatusListControl target, IList<T> result)
        {
            if (result != null)
            {
                ItemEqualityFinder<StatusListControlItemInfo> finder = new ItemEqualityFinder<StatusListControlItemInfo>();

                List<IStatusListControlItem> items = new List<IStatusListControlItem>();
                foreach(T item in result)
                {
                    long id = IdForItem(item);
                    DateTime timestamp = TimeStampForItem(item);

                    finder.Tag = new StatusListControlItemInfo(id, timestamp);
                    if (!target.Contains(finder.Match))
                    {
                        StatusListControlItem newItem = CreateItem(target, item);
                        // The tag carries id and timestamp that later duplicate checks and sorting
                        // rely on.
                        newItem.Tag = new StatusListControlItemInfo(id, timestamp);
                        items.Add(newItem);
                    }
                }

                if (items.Count > 0)
                {
                    AddItemsToTimeLine(target, items);
                }
            }
        }

        protected virtual void AddItemsToTimeLine(IStatusListControl target, List<IStatusListControlItem> items)
        {
            UserControl control = target as UserControl;
            // Marshals onto the UI thread, since results can arrive from a background task.
            if (control.InvokeRequired)
            {
                control.Invoke(new AnonymousDelegate(() =>
                    {
                        AddItemsToTimeLine(target, items);
                    }));               
                return;
            }

            target.AddItems(items.ToArray());
            // Sort must precede trimming so the items removed are those that sort last.
            target.SortItems(new StatusListControlItemComparer(), true);

            RemoveExcessItems(target);

            UpdateRedrawTimerInterval();

            target.ReflowItems();
            target.DrawItems();
        }

        /// <summary>
        /// Drops a deleted item from the list, found by the id and timestamp its tag carries, and
        /// lays the list out at full width again once it no longer needs the scrollbar.
        /// </summary>
        protected void RemoveItemFromTimeLine(StatusListBox target, T item)
        {
            if (target.InvokeRequired)
            {
                target.Invoke(new AnonymousDelegate(() => RemoveItemFromTimeLine(target, item)));
                return;
            }

            IStatusListControlItem found = target.FindFirst(new ItemEqualityFinder<StatusListControlItemInfo>(
                new StatusListControlItemInfo(IdForItem(item), TimeStampForItem(item))).Match);
            if (found != null)
            {
                target.RemoveItem(found);
            }
            target.ReflowItems();
            target.DrawItems();
        }

        /// <summary>
        /// Caps the list at the StatusesToDisplay setting, default 20, by repeatedly removing the
        /// item at that index until the count fits.
        /// </summary>
        protected virtual void RemoveExcessItems(IStatusListControl target)
        {
            // Max number of items
            int maxItems = fAppSettings.Get<int>("StatusesToDisplay", Constants.Default.StatusToDisplay);
            bool reflow = false;

            // Trim the back of the queue
            while (target.CountItems() > maxItems)
            {
                target.RemoveItemAt(maxItems);
                reflow = true;
            }

            if (reflow)
            {
                target.ReflowItems();
            }
        }

        /// <summary>
        /// Redraw interval never falls below 100 ms; fRedrawRecalc receives how many ticks pass
        /// before recalculating.
        /// </summary>
        protected virtual void UpdateRedrawTimerInterval()
        {
            int updateInterval = kRedrawInterval;

            T first = FirstItemInList();
            if (first != default(T))
            {
                updateInterval = Math.Max(kRedrawInterval, Time.RedrawInterval(TimeStampForItem(first), out fRedrawRecalc));
            }
            else
            {
                // When no tweets are available we need to update the list more often to ensure new ones are captured
                fRedrawRecalc = 9;
            }

            fRedraw.Interval = updateInterval;
        }
        
        #region IPageParent Members

        public virtual void RefreshStarted()
        {
            fIsRefreshing = true;
        }

        public virtual ITask RefreshTask() { return null; }

        public virtual void RefreshCompleted()
        {
            fIsRefreshing = false;
            fHost.AllowRefresh = CanRefresh;
        }

        /// <summary>
        /// Reports false while a refresh or preload is in progress, whatever value was set.
        /// </summary>
        public virtual bool CanRefresh 
        {
            get
            {
                bool canRefresh = fCanRefresh;
                if (fIsRefreshing)
                {
                    canRefresh = false;
                }

                return canRefresh;
            }

            set
            {
                fCanRefresh = value;
            }
        }

        #endregion

        #region IPageParent Preload Members

        public virtual IPreloadTask PreloadTask() { return null; }
        
        /// <summary>
        /// Disables the host's refresh during preload; completion and failure both restore it from
        /// CanRefresh.
        /// </summary>
        public virtual void PreloadStarted() 
        {
            fIsRefreshing = true;
            fHost.AllowRefresh = false;
        }

        public virtual void PreloadCompleted(object result)
        {
            fIsRefreshing = false;
            fHost.AllowRefresh = CanRefresh;
        }
        
        public virtual void PreloadFailed(Exception ex)
        {
            fIsRefreshing = false;
            fHost.AllowRefresh = CanRefresh;
        }
        #endregion

        #region IFormControl Members

        public virtual IDisposableImage Icon { get { return null; } }

        /// <summary>
        /// Application-wide activation leaves the control's Visible state alone but still marks it
        /// active and starts redrawing.
        /// </summary>
        public virtual void Activate(bool applicationWide)
        {
            if(!applicationWide)
            {
                this.Visible = true;
                // Under Mono a press that ends a menu bar's tracking goes to the first child whose
                // bounds hold it, shown or hidden, so the view shown stands in front of the others.
                this.BringToFront();
            }
            fVisible = true;

            fRedraw.Enabled = true;
        }

        public virtual void Deactivate(bool applicationWide)
        {
            if(!applicationWide)
            {
                this.Visible = false;
            }
            fVisible = false;

            fRedraw.Enabled = false;
        }

        public virtual ICollection<MenuItem> RightSoftKeyMenuItems()
        {
            // Dynamically generate the menu based on the selected item information
            StatusListControlMenuCreator<T> creator = new StatusListControlMenuCreator<T>(MenuLocation.SoftKey, this.Resolver, this);
            IStatusListControl list = this.StatusListControl;
            return creator.Generate(list, list.SelectedItem);
        }

        public virtual string DisplayName { get { throw new Exception("The method or operation is not implemented."); } }

        public virtual UserControl UserControl { get { return this; } }

        #endregion

        /// <summary>
        /// Counts ticks down and recalculates the interval at zero, then tells subscribers to
        /// redraw.
        /// </summary>
        private void fRedraw_Tick(object sender, EventArgs e)
        {
            fRedrawRecalc--;
            if(fRedrawRecalc <= 0)
            {
                // We need to determine if the timer needs to be recalculated
                UpdateRedrawTimerInterval();
            }

            if(PeriodicRedraw != null)
            {
                PeriodicRedraw(this);
            }
        }

        #region IIconRepository Members

        public Image GetIcon(long key)
        {
            // This should always return a valid image, even if the cache no longer has one cached for the key
            Image icon = fImageFactory.Image(string.Format("AvatarCache\\{0}", key), PathBase.ApplicationWorkingDirectory);

            if(icon == null)
            {
                // When the cache no longer has an image return a default static one
                icon = fImageFactory.Image("default_profile.png", PathBase.ContentDirectory);
            }

            return icon;
        }

        public OpenNETCF.Drawing.Imaging.IImage GetAttributeIcon(string key)
        {
            return fImageFactory.TransparentImage(key, PathBase.ContentDirectory);
        }

        public bool CallerMustDisposeIcon { get { return fImageFactory.CallerMustDisposeImage; } }

        #endregion
    }
}
