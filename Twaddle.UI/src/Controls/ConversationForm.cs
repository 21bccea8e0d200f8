/*
 * Shows a reply thread around one status in a scrolling list, building it as a tree of wrapped
 * statuses on the command queue. The constructor puts the given status in the list and queues a
 * walker that gathers replies below it from the local repository and one parent above it, from the
 * cache or the network. Each completed walk adds new list items and, if it found a parent, queues
 * another walk from that parent, so the thread is climbed one level per walk. A pending-walk
 * counter, guarded by its own lock, shows when the last walk has finished; the tree is then
 * numbered depth-first and the list is sorted and indented to match. A traced-id list and an
 * id-to-item map are shared by all walks and keep statuses from being handled twice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.WindowsCE.Forms;

using Twaddle.Common.Repository;
using Twaddle.Common.Twitter.Status;
using Twaddle.Common.UI;
using Twaddle.Common.Utilities;

using Twaddle.Interface;
using Twaddle.Interface.Twitter;

using Twaddle.UI.Cache;
using static Twaddle.UI.Database;

using IImage = OpenNETCF.Drawing.Imaging.IImage;

namespace Twaddle.UI.Controls
{
    public class ConversationForm : BaseForm, IIconRepository, IGuiScaleInfo, IStatusListControlMenuCreator
    {
        /// <summary>
        /// Wraps an IStatus so it can carry tree links. Every IStatus member, including CompareTo
        /// and Equals, forwards to the wrapped status, while Parent and Children belong to the
        /// wrapper alone. Two wrappers of one status are therefore separate tree nodes that report
        /// the same Id.
        /// </summary>
        private class ThreadedStatus : IStatus
        {
            private IStatus fOriginal;

            private ThreadedStatus fParent;
            
            /// <summary>
            /// Starts empty rather than null, so callers can add to and sort Children without a
            /// check.
            /// </summary>
            private List<ThreadedStatus> fChildren = new List<ThreadedStatus>();

            public ThreadedStatus(IStatus original)
            {
                fOriginal = original;
            }

            public ThreadedStatus Parent
            {
                get { return fParent; }
                set { fParent = value; }
            }

            public List<ThreadedStatus> Children
            {
                get { return fChildren; }
            }

            #region IStatus Members

            public long Id
            {
                get { return fOriginal.Id; }
            }

            public DateTime CreatedAt
            {
                get { return fOriginal.CreatedAt; }
            }

            public string Text
            {
                get { return fOriginal.Text; }
            }

            public string Source
            {
                get { return fOriginal.Source; }
            }

            public bool Truncated
            {
                get { return fOriginal.Truncated; }
            }

            public long? InReplyToStatusId
            {
                get { return fOriginal.InReplyToStatusId; }
            }

            public long? InReplyToUserId
            {
                get { return fOriginal.InReplyToUserId; }
            }

            public bool Favourited
            {
                get { return fOriginal.Favourited; }
            }

            public string InReplyToScreenName
            {
                get { return fOriginal.InReplyToScreenName; }
            }

            public IUser User
            {
                get { return fOriginal.User; }
            }

            public IStatus RetweetedStatus
            {
                get { return fOriginal.RetweetedStatus; }
            }

            public float? Latitude
            {
                get { return fOriginal.Latitude; }
            }

            public float? Longitude
            {
                get { return fOriginal.Longitude; }
            }

            public string Place
            {
                get { return fOriginal.Place; }
            }

            #endregion

            #region IComparable<IStatus> Members

            public int CompareTo(IStatus other)
            {
                return fOriginal.CompareTo(other);
            }

            #endregion

            #region IEquatable<IStatus> Members

            public bool Equals(IStatus other)
            {
                return fOriginal.Equals(other);
            }

            #endregion
        }

        /// <summary>
        /// Builds the part of the reply tree around one root. Perform recurses synchronously into
        /// every reply not yet in the shared traced list, so one call gathers the whole subtree
        /// below the root. It looks upward only one level; climbing further is left to the form,
        /// which queues a new walker for each parent found.
        /// </summary>
        private class StatusWalkerCommand : ICommand<ThreadedStatus>
        {
            private IDependencyResolver fResolver;
            private ThreadedStatus fRoot;
            /// <summary>
            /// The same list instance is shared by every walker of one form and by the form itself;
            /// every access in Perform locks on the list.
            /// </summary>
            private List<long> fTracedItems;

            public StatusWalkerCommand(IDependencyResolver resolver, ThreadedStatus root, ref List<long> traced)
            {
                fResolver = resolver;
                fRoot = root;
                fTracedItems = traced;
            }

            #region IUniqueCommand Members

            public string Id
            {
                // Built from the root's id, so a root with id 42 gives "StatusWalker_42_" and
                // walkers for different roots get different ids.
                get { return string.Format("StatusWalker_{0}_", fRoot.Id); }
            }

            #endregion

            #region ICommand<ThreadedStatus> Members

            /// <summary>
            /// Always returns true with result set to the root, even when the root is null or
            /// nothing was found; the caller learns what was found from result's Children and
            /// Parent.
            /// </summary>
            public bool Perform(out ThreadedStatus result)
            {
                result = fRoot;

                if (fRoot != null)
                {
                    IStatusRepository repository = RepositoryFactory.StatusRespository(new DatabaseFactory());
                    List<IStatus> descendants = repository.InReplyTo(fRoot);
                    
                    if (descendants.Count > 0)
                    {
                        foreach (IStatus child in descendants)
                        {
                            // The lock is held across the recursive Perform call below. C# locks
                            // are reentrant on the same thread, so nested walkers take it again
                            // without blocking, while walkers on other threads wait until the
                            // whole subtree is done.
                            lock (fTracedItems)
                            {
                                // Skips any status already walked, by this walk or by another, so
                                // a reply reachable from two roots is attached and walked only
                                // under the first.
                                if (!fTracedItems.Contains(child.Id))
                                {
                                    ThreadedStatus descendant = new ThreadedStatus(child);
                                    // The child is attached to this root once, through
                                    // result.Children below, since result is fRoot.
                                    descendant.Parent = fRoot;

                                    StatusWalkerCommand walker = new StatusWalkerCommand(fResolver, descendant, ref fTracedItems);

                                    // This value is overwritten by the out parameter of Perform;
                                    // the walker hands back its own root, descendant, with its
                                    // children already attached.
                                    ThreadedStatus workingStatus = new ThreadedStatus(child);

                                    if (walker.Perform(out workingStatus))
                                    {
                                        // The child is attached only after its own subtree has
                                        // been walked; since Perform always returns true, every
                                        // new child ends up attached.
                                        result.Children.Add(descendant);

                                        fTracedItems.Add(child.Id);
                                    }
                                }
                            }
                        }
                    }

                    // Now get the parent status, if set.
                    if (fRoot.InReplyToStatusId != null)
                    {
                        // The cache is tried first; only a miss leads to a network request.
                        IStatus parent = fResolver.Resolve<Interface.ICache<long, IStatus>>().Fetch(fRoot.InReplyToStatusId.Value);

                        if (parent == null)
                        {
                            // On a cache miss the parent is requested with a Show command using
                            // the stored auth token and secret, and a successful result is written
                            // through the status repository's UpdateStatusList so it can be found
                            // locally later.
                            Show replyToStatus = new Show(fResolver, AppSettings.Get<string>("AuthToken"), AppSettings.Get<string>("AuthSecret"), fRoot.InReplyToStatusId.Value);

                            if (replyToStatus.Perform(out parent))
                            {
                                List<IStatus> parents = new List<IStatus>();
                                parents.Add(parent);

                                IStatusRepository statusRepository = RepositoryFactory.StatusRespository(fResolver.Resolve<IDatabaseFactory>());
                                statusRepository.UpdateStatusList(parents);
                            }
                        }

                        if (parent != null)
                        {
                            // The parent is a fresh wrapper holding only this root as its child;
                            // its other replies are gathered when the form queues a walker
                            // starting from this parent.
                            result.Parent = new ThreadedStatus(parent);
                            result.Parent.Children.Add(result);
                        }

                        lock (fTracedItems)
                        {
                            // Marking the root as traced means the next walker, started from the
                            // parent, skips this root when the repository lists it as a reply,
                            // instead of walking it a second time.
                            fTracedItems.Add(fRoot.Id);
                        }
                    }
                }

                return true;
            }

            #endregion

            #region ICommand Members

            /// <summary>
            /// Reported as needing the network because a parent missing from the cache is fetched
            /// remotely.
            /// </summary>
            public bool RequiresNetwork
            {
                get { return true; }
            }

            #endregion
        }

        /// <summary>
        /// Orders list items by the position FinaliseOrder gave each status id, read through the
        /// item's Tag.Key; for example, positions 1 and 3 give a negative result, so the first item
        /// is placed earlier. Every compared item's key must be present in the order map.
        /// </summary>
        private class Compararer : IComparer<Common.UI.IStatusListControlItem>
        {
            private Dictionary<long, int> fOrder;

            public Compararer(Dictionary<long, int> order)
            {
                fOrder = order;
            }

            #region IComparer<Common.UI.IStatusListControlItem> Members

            public int Compare(Common.UI.IStatusListControlItem x, Common.UI.IStatusListControlItem y)
            {
                StatusListControlItem first = x as StatusListControlItem;
                StatusListControlItem second = y as StatusListControlItem;
                return fOrder[first.Tag.Key].CompareTo(fOrder[second.Tag.Key]);
            }

            #endregion
        }

        /// <summary>
        /// Travels with each queued walk as its user data. Status is the node the walk started from
        /// and is handed to AllConversationsCompleted; Item is the list item showing that status,
        /// whose index anchors where the walk's new items are inserted.
        /// </summary>
        private class DataObject
        {
            private ThreadedStatus fStatus;
            private StatusListControlItem fItem;

            public DataObject(ThreadedStatus status, StatusListControlItem item)
            {
                fStatus = status;
                fItem = item;
            }

            public ThreadedStatus Status
            {
                get { return fStatus; }
                set { fStatus = value; }
            }

            public StatusListControlItem Item
            {
                get { return fItem; }
                set { fItem = value; }
            }
        }

        /// <summary>
        /// Puts the given status in the list at depth 0 before any walk starts, so it shows at
        /// once; the walk results arrive later through ConversationCompleted, ConversationFailed or
        /// ConversationException.
        /// </summary>
        public ConversationForm(IDependencyResolver resolver, ITwaddleFormControlHost host, IStatus status)
        {
            InitializeComponent();
            TwaddleForm.ApplyScrollSpeed(ucConversation);

            // Hookup events.
            AppSettings.SettingsChanged += new AppSettings.SettingsChangedHandler(AppSettings_SettingsChanged);
            resolver.Resolve<IEventSource>().AvatarsUpdated += new EventHandlers.AvatarsUpdatedHandler(AvatarsUpdated);
            ucConversation.SelectedItemChanged += new IStatusListControlHandler.SelectedItemChangedHandler(ucConversation_SelectedItemChanged);
            miOptions.Click += new EventHandler(miOptions_Click);

            // Hang on to these.
            fResolver = resolver;
            fHost = host;

            // Keep the original status.
            fOriginalStatus = status;

            // Create the DPI scale factors.
            RecreateScale();

            // Get the context menu creation service.
            ucConversation.MenuCreator = this;

            // Do we have the user object available?
            if (status.User == null)
            {
                // A status without a user is replaced by the cached copy with the same id, because
                // the item built below reads user.Id and user.ScreenName.
                status = fResolver.Resolve<Interface.ICache<long, IStatus>>().Fetch(status.Id);
            }

            // Create an initial visual item out of the current status.
            IUser user = status.User;
            StatusListControlItem conversationStatus = new StatusListControlItem(ucConversation, this, this,
                user.Id, Twaddle.Common.Utilities.Text.ReplaceHTMLEntities(user.ScreenName),
                Twaddle.Common.Utilities.Status.Text(status), status.CreatedAt,
                Twaddle.Common.Utilities.Status.DetermineAttributes(status));
            // Tag.Key holds the status id; the sort, the depth pass and both menus map items back
            // to statuses through it.
            conversationStatus.Tag = new StatusListControlItemInfo(status.Id, status.CreatedAt);
            conversationStatus.Depth = 0;
            fOriginalItem = conversationStatus;

            // Registering the original under its id lets CreateConversationItems and
            // ConversationCompleted skip it when a walk reports it again as a child or a parent.
            lock (fItemsAdded)
            {
                fItemsAdded[status.Id] = conversationStatus;
            }

            // Make some posh noises.
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();

            // We walk asynchronously...
            lock (fPendingRequestLock)
            {
                // Counted before the walk is queued, so a callback that runs straight away moves
                // the counter from 1 to 0 rather than below zero.
                fPendingRequests++;
            }

            ucConversation.AddItem(conversationStatus);
            ucConversation.DrawItems();

            // The walker's callbacks invoke on the list, which needs a window handle before the
            // form is shown.
            CreateHandle();

            // Kick off the walker, tell it to notify...
            ThreadedStatus root = new ThreadedStatus(status);
            // The root wrapper is shared by the walker, which fills in its Children and Parent,
            // and by the DataObject, which hands it back to the callbacks.
            resolver.Resolve<ICommandQueue>().Queue<ThreadedStatus, DataObject>(
                new StatusWalkerCommand(fResolver, root, ref fTracedStatuses), 
                new DataObject(root, conversationStatus), ConversationCompleted,
                ConversationFailed, ConversationException);
        }

        /// <summary>
        /// May be raised off the UI thread; it re-invokes itself on the list's thread, then reflows
        /// and redraws so the new avatars appear.
        /// </summary>
        private void AvatarsUpdated(IPlugin source)
        {
            if (ucConversation.InvokeRequired)
                ucConversation.Invoke(new AnonymousDelegate(() => this.AvatarsUpdated(source)));
            else
            {
                ucConversation.ReflowItems();
                ucConversation.DrawItems();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Detach events.
            AppSettings.SettingsChanged -= new AppSettings.SettingsChangedHandler(AppSettings_SettingsChanged);
            // Removing a new delegate instance works because delegate removal matches on target
            // and method, so this detaches the handler added in the constructor.
            fResolver.Resolve<IEventSource>().AvatarsUpdated -= new EventHandlers.AvatarsUpdatedHandler(AvatarsUpdated);            
            ucConversation.SelectedItemChanged -= new IStatusListControlHandler.SelectedItemChangedHandler(ucConversation_SelectedItemChanged);
            miOptions.Click -= new EventHandler(miOptions_Click);

            // Get rid of the ListControl icon cache.
            ucConversation.Dispose();

            lock (fPendingRequestLock)
            {
                // With walks still pending, AllConversationsCompleted will return early on the
                // disposed list and never restore the cursor, so it is restored here.
                if (fPendingRequests != 0)
                {
                    Cursor.Current = Cursors.Default;
                    Cursor.Hide();
                }
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Only the two keys below are acted on; any other setting change is ignored.
        /// </summary>
        private void AppSettings_SettingsChanged(string key, Type type, object oldValue)
        {
            switch (key)
            {
                case "ScaleImages":
                    // Update the GUI scaling factor.
                    RecreateScale();

                    // Update the conversation form.
                    ucConversation.ReflowItems();
                    ucConversation.DrawItems();
                    break;
                case "ScrollSpeed":
                    TwaddleForm.ApplyScrollSpeed(ucConversation);
                    break;
            }
        }

        private void ucConversation_SelectedItemChanged(IStatusListControl sender, IStatusListControlItem selection)
        {
            // Options has nothing to act on without a selection, so it is disabled then; its click
            // handler also checks for no selection.
            miOptions.Enabled = (selection == null) ? false : true;
        }

        private void miOptions_Click(object sender, EventArgs e)
        {
            using (ContextMenu menu = new ContextMenu())
            {
                // Builds a soft-key menu for the selected item's status from the menu item
                // factory; nothing is shown when there is no selection or the factory returns
                // null.
                StatusListControlItem item = ucConversation.SelectedItem as StatusListControlItem;

                if (item != null)
                {
                    IStatus status = fResolver.Resolve<Interface.ICache<long, IStatus>>().Fetch(item.Tag.Key);

                    ICollection<MenuItem> contextMenu = fResolver.Resolve<IMenuItemFactory>().Items(MenuLocation.SoftKey, status);
                    if (contextMenu != null)
                    {
                        foreach (MenuItem cmItem in contextMenu)
                        {
                            menu.MenuItems.Add(cmItem);
                        }

                        // The menu is anchored at the form's right edge, two menu heights above
                        // its bottom, in the form's client coordinates.
                        Point touchLocation = new Point(ClientSize.Width, ClientSize.Height - (SystemInformation.MenuHeight * 2));
                        menu.Show(this, touchLocation);
                        // Mono keeps the pointer grabbed by the form after a context menu opened
                        // from the menu bar; taking and releasing it lets the next tap through.
                        Capture = true;
                        Capture = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the screen DPI through a Graphics made from a throwaway 1x1 bitmap and divides it
        /// by the 96 DPI baseline; a 192 DPI screen gives 2.0 on each axis. ScaleImages counts as
        /// on when unset; when off, both factors are 1.
        /// </summary>
        private void RecreateScale()
        {
            using (Bitmap bmp = new Bitmap(1, 1))
            {
                using (Graphics graphics = Graphics.FromImage(bmp))
                {
                    if (AppSettings.Get<bool>("ScaleImages", true))
                    {
                        fScaleX = graphics.DpiX / kDefaultDpiX;
                        fScaleY = graphics.DpiY / kDefaultDpiY;
                    }
                    else
                    {
                        fScaleX = 1;
                        fScaleY = 1;
                    }
                }
            }
        }        

        /// <summary>
        /// Runs when a walk finishes: it turns the walk's new children into list items, adds an
        /// item for a newly found parent and, if there is a parent, queues a walk from it. The
        /// counter is raised for that next walk before the zero check, so the final pass runs only
        /// after a walk that finds no parent. For C replying to B replying to A, walks run from C,
        /// B and A in turn, and only the last leaves the count at 0.
        /// </summary>
        private void ConversationCompleted(ICommand<ThreadedStatus> command, DataObject data, ThreadedStatus result)
        {
            lock (fPendingRequestLock)
            {
                fPendingRequests--;
            }

            int rootAt = 0;
            StatusListControlItem parentItem = null;

            if (data.Item != null)
            {
                // The root item's index anchors the insertion; with no item, rootAt stays 0.
                rootAt = ucConversation.IndexOf(data.Item);
            }

            List<Common.UI.IStatusListControlItem> items = CreateConversationItems(result);
            if (result.Parent != null)
            {
                lock (fItemsAdded)
                {
                    // A parent that already has an item reuses it; that item also becomes the
                    // anchor of the next walk's DataObject.
                    if (!fItemsAdded.ContainsKey(result.Parent.Id))
                    {
                        IUser user = result.Parent.User;
                        parentItem = new StatusListControlItem(ucConversation, this, this, user.Id, Twaddle.Common.Utilities.Text.ReplaceHTMLEntities(user.ScreenName),
                            Twaddle.Common.Utilities.Status.Text(result.Parent), result.Parent.CreatedAt, Common.Utilities.Status.DetermineAttributes(result.Parent));
                        parentItem.Tag = new StatusListControlItemInfo(result.Parent.Id, result.Parent.CreatedAt);

                        fItemsAdded[result.Parent.Id] = parentItem;
                    }
                    else
                    {
                        parentItem = fItemsAdded[result.Parent.Id];
                    }
                }
            }

            // A list disposed in OnClosing, once the form is closed, takes no more items.
            if ((items.Count > 0 || parentItem != null) && !ucConversation.IsDisposed)
            {
                // Invoke runs the insertion on the list's thread and waits for it. These positions
                // are interim, since AllConversationsCompleted sorts the whole list: with the root
                // at index 2 and a parent, the parent goes in at 1, pushing the root to 3, and the
                // children start at 3; without a parent they start at 3 directly after the root.
                ucConversation.Invoke(new AnonymousDelegate(() =>
                    {
                        int addAt = rootAt + 1;
                        if (parentItem != null)
                        {
                            ucConversation.AddItem(parentItem, Math.Max(rootAt - 1, 0));
                            addAt = Math.Max(rootAt, 0) + 1;
                        }

                        if (items.Count > 0)
                        {
                            ucConversation.AddItems(items.ToArray(), addAt);
                        }

                        ucConversation.ForceReflowItems();
                        ucConversation.DrawItems();
                    }));
            }

            // Kick off the walker, tell it to notify, but only if there's a parent.
            if (result.Parent != null)
            {
                lock (fPendingRequestLock)
                {
                    fPendingRequests++;
                }

                fResolver.Resolve<ICommandQueue>().Queue<ThreadedStatus, DataObject>(
                    new StatusWalkerCommand(fResolver, result.Parent, ref fTracedStatuses),
                    new DataObject(result.Parent, parentItem), ConversationCompleted,
                    ConversationFailed, ConversationException);
            }

            // Read again under the lock, since walks finishing on other threads may have changed
            // the count since the increment above.
            bool all = false;
            lock (fPendingRequestLock)
            {
                all = fPendingRequests == 0;
            }

            if (all)
            {
                AllConversationsCompleted(data.Status);
            }            
        }

        /// <summary>
        /// A failed walk still counts as finished, so the final ordering and cursor reset still run
        /// once the others are done; it just adds no items and climbs no further.
        /// </summary>
        private void ConversationFailed(ICommand<ThreadedStatus> command, DataObject data)
        {
            bool all = false;
            lock (fPendingRequestLock)
            {
                fPendingRequests--;
                all = fPendingRequests == 0;
            }

            if (all)
            {
                AllConversationsCompleted(data.Status);
            }
        }
        
        /// <summary>
        /// Handled like a failure; the exception itself is not used.
        /// </summary>
        private void ConversationException(ICommand<ThreadedStatus> command, DataObject data, Exception ex)
        {
            bool all = false;
            lock (fPendingRequestLock)
            {
                fPendingRequests--;
                all = fPendingRequests == 0;
            }

            if (all)
            {
                AllConversationsCompleted(data.Status);
            }
        }

        /// <summary>
        /// Runs once per form, after the count reaches zero. It numbers the tree, sets every item's
        /// depth, sorts the list into thread order, reselects the original status, and then drops
        /// the traced list and item map.
        /// </summary>
        private void AllConversationsCompleted(ThreadedStatus status)
        {
            // A form closed while walks were pending has disposed its list and reset the cursor.
            if (ucConversation.IsDisposed)
                return;

            // We're back on a UI thread at this point...
            if (ucConversation.InvokeRequired)
                ucConversation.Invoke(new AnonymousDelegate(() => this.AllConversationsCompleted(status)));
            else
            {
                // Work out the ordering from the conversation tree.
                Dictionary<long, int> depth = null;
                Dictionary<long, int> order = FinaliseOrder(status, out depth);

                // Do the ordering pass on the UI.
                Compararer comparer = new Compararer(order);
                // Every item in the list must have an entry in the depth map, since it is read
                // without a check.
                for (int loop = 0; loop < ucConversation.CountItems(); loop++)
                {
                    StatusListControlItem item = ucConversation.ItemAt(loop) as StatusListControlItem;
                    item.Depth = depth[item.Tag.Key];
                }

                ucConversation.SortItems(comparer, false);
                // Reselecting after the sort keeps the status the form was opened for selected
                // wherever it ended up.
                ucConversation.SelectedItem = fOriginalItem;

                ucConversation.ForceReflowItems();

                ucConversation.DrawItems();

                // Default the cursor.
                Cursor.Current = Cursors.Default;
                Cursor.Hide();

                // Released for collection; the counter was zero when this pass began.
                fTracedStatuses = null;
                fItemsAdded = null;
            }
        }

        /// <summary>
        /// Returns new items for a subtree in depth-first order, each parent before its replies,
        /// registering each one in fItemsAdded. A child already registered is skipped together with
        /// its whole subtree. With children B and D, and C under B, the result is B, C, D.
        /// </summary>
        private List<Common.UI.IStatusListControlItem> CreateConversationItems(ThreadedStatus status)
        {
            List<Common.UI.IStatusListControlItem> items = new List<Common.UI.IStatusListControlItem>();

            foreach (ThreadedStatus child in status.Children)
            {
                // Held across the recursive call below; the lock is reentrant on the same thread.
                lock (fItemsAdded)
                {
                    if (!fItemsAdded.ContainsKey(child.Id))
                    {
                        // Add this.
                        IUser user = child.User;
                        StatusListControlItem item = new StatusListControlItem(ucConversation, this, this, user.Id,
                            Twaddle.Common.Utilities.Text.ReplaceHTMLEntities(user.ScreenName), Common.Utilities.Status.Text(child),
                            child.CreatedAt, Common.Utilities.Status.DetermineAttributes(child));
                        item.Tag = new StatusListControlItemInfo(child.Id, child.CreatedAt);

                        items.Add(item);
                        fItemsAdded[child.Id] = item;

                        // Recurse.
                        items.AddRange(CreateConversationItems(child));
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Do a 'logical' walk over the list of references.  Each status is a child of
        /// one or more statuses, order them in such a way that they children are 
        /// immediately after the parent, if they have one.
        /// </summary>
        /// <param name="status"></param>
        private Dictionary<long, int> FinaliseOrder(ThreadedStatus status, out Dictionary<long, int> depth)
        {
            // Climbs the Parent links to the topmost node, gives it position 0 and depth 0, and
            // lets DeterminePosition number everything below it; the depth map is filled
            // alongside.
            Dictionary<long, int> order = new Dictionary<long, int>();
            ThreadedStatus root = null;
            ThreadedStatus find = status;
            depth = new Dictionary<long, int>();

            // Find the 'root' status.  This should have a valid user etc.
            while (find.Parent != null)
            {
                find = find.Parent;
            }

            root = find;
            order[root.Id] = 0;
            depth[root.Id] = 0;

            DeterminePosition(root, 0, 0, order, depth);
            return order;
        }

        /// <summary>
        /// Walks the tree and works out the logical order and folding.
        /// </summary>
        /// <param name="root">The logically 'root' status.</param>
        /// <param name="startAt">Usually 0.</param>
        /// <param name="order">The dictionary used, initially empty, returned with a 
        /// logical order.</param>
        /// <returns>The position after the current status.</returns>
        private int DeterminePosition(ThreadedStatus root, int startAt, int rootDepth, Dictionary<long, int> order, Dictionary<long, int> depth)
        {
            // Numbers nodes in depth-first pre-order: each child takes the position after the last
            // one used, and its subtree follows before its next sibling. With root A, children B
            // and D (B's id smaller), and C under B: B gets 1 at depth 1, C gets 2 at depth 2, D
            // gets 3 at depth 1, and the call returns 3.
            int current = startAt;

            // Sort children paths so they're ordered in time.
            root.Children.Sort(ChildCompare);

            foreach (ThreadedStatus child in root.Children)
            {
                order[child.Id] = current + 1;
                depth[child.Id] = rootDepth + 1;

                current = DeterminePosition(child, current + 1, rootDepth + 1, order, depth);
            }

            return current;
        }

        /// <summary>
        /// Compares ids numerically, smaller first; ids 5 and 9 give a negative result, so 5 sorts
        /// ahead of 9.
        /// </summary>
        private int ChildCompare(ThreadedStatus a, ThreadedStatus b)
        {
            return a.Id.CompareTo(b.Id);
        }

        private void FormClosed(BaseForm form)
        {
            // The input panel is turned off before the given form is closed.
            fSIP.Enabled = false;
            form.Close();
        }

        public Image GetIcon(long key)
        {
            // Falls back to the default avatar when none is cached for the key, so every item
            // still gets an image.
            Image image = AvatarCache.Avatar(key);
            if (image == null)
                image = AvatarCache.Default();

            return image;
        }

        public IImage GetAttributeIcon(string id)
        {
            return AvatarCache.AttributeImage(id);
        }

        public bool CallerMustDisposeIcon
        {
            // Icons come from AvatarCache and stay owned by it, so callers must not dispose them.
            get { return false; }
        }

        #region IGuiScaleInfo Members

        public event GuiScaleInfoHandler.ScaleChangedHandler ScaleChanged;

        public float ScaleX
        {
            // Holds the factor last set by RecreateScale; it changes when the ScaleImages setting
            // changes.
            get { return fScaleX; }
        }

        public float ScaleY
        {
            get { return fScaleY; }
        }

        #endregion

        #region IStatusListControlMenuCreator Members

        /// <summary>
        /// Builds the context menu for a list item from the status cached under its key. It returns
        /// null for an item that is not a StatusListControlItem, and otherwise whatever the menu
        /// item factory returns.
        /// </summary>
        public ICollection<MenuItem> Generate(IStatusListControl parent, IStatusListControlItem item)
        {
            ICollection<MenuItem> menuItems = null;

            StatusListControlItem node = item as StatusListControlItem;
            if (node != null)
            {
                IDependencyResolver resolver = MiniDI.Container.Resolver;
                IStatus status = resolver.Resolve<Interface.ICache<long, IStatus>>().Fetch(node.Tag.Key);

                if (node != null)
                {
                    menuItems = resolver.Resolve<IMenuItemFactory>().Items(MenuLocation.Context, status);
                }
            }

            return menuItems;
        }

        #endregion

        /// <summary>
        /// Disposal of the form.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.miOptions = new System.Windows.Forms.MenuItem();
            this.ucConversation = new Twaddle.Common.UI.StatusListBox();
            this.fSIP = new Microsoft.WindowsCE.Forms.InputPanel();
            System.Windows.Forms.MainMenu mainMenu1 = new System.Windows.Forms.MainMenu();
            this.SuspendLayout();
            mainMenu1.MenuItems.Add(this.menuItem1);
            mainMenu1.MenuItems.Add(this.miOptions);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = " ";
            // 
            // miOptions
            // 
            this.miOptions.Text = "Options";
            // 
            // ucConversation
            // 
            this.ucConversation.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ucConversation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucConversation.Location = new System.Drawing.Point(0, 0);
            this.ucConversation.Name = "ucConversation";
            this.ucConversation.Size = new System.Drawing.Size(240, 268);
            this.ucConversation.TabIndex = 0;
            // 
            // ConversationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.ucConversation);
            this.Menu = mainMenu1;
            this.MinimizeBox = false;
            this.Name = "ConversationForm";
            this.Text = "Twaddle: Conversation";
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private StatusListBox ucConversation;
        private MenuItem menuItem1;
        private MenuItem miOptions;
        private InputPanel fSIP;

        #region Fields

        /// <summary>
        /// The DPI at which the scale is 1, matching the 96 DPI the form's AutoScaleDimensions were
        /// laid out at.
        /// </summary>
        private const float kDefaultDpiX = 96f;
        private const float kDefaultDpiY = 96f;

        private IDependencyResolver fResolver;
        private ITwaddleFormControlHost fHost;

        private float fScaleX;
        private float fScaleY;

        /// <summary>
        /// Walks queued and not yet reported back; reaching zero triggers the final ordering pass.
        /// </summary>
        private int fPendingRequests;
        // This doesn't need to be normal access, it provides mutual exclusion around
        // the above var.
        private object fPendingRequestLock = new object();

        private IStatus fOriginalStatus;
        /// <summary>
        /// Reselected after the final sort.
        /// </summary>
        private IStatusListControlItem fOriginalItem;

        /// <summary>
        /// Ids of statuses already walked, shared by every walker of this form; guarded by locking
        /// the list itself. Set to null once all walks are done.
        /// </summary>
        private List<long> fTracedStatuses = new List<long>();
        /// <summary>
        /// Maps each status id to the list item made for it, so no status gets a second item;
        /// guarded by locking the dictionary. Set to null once all walks are done.
        /// </summary>
        private Dictionary<long, StatusListControlItem> fItemsAdded = new Dictionary<long, StatusListControlItem>();

        #endregion
    }
}
