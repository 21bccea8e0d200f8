/*
 * Shows status items in an owner-drawn list that is scrolled by touch. Items and their layouts for
 * each size are held in a ResolutionManager. Each method that needs positions first registers the
 * current client size, then asks it for layouts, item tops and total height. Painting renders the
 * items at the scroll offset fOffset into an off-screen bitmap, and Clamp keeps that offset
 * between zero and the content height minus the view height. A press selects an item and may arm a
 * hold timer for a context menu. Moving past a threshold turns the press into a drag, and
 * releasing starts a timer that keeps scrolling with a decaying velocity.
 */
namespace Twaddle.Common.UI
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using Twaddle.Common.UI.Utilities;
    using Twaddle.Interface;
    using Timer = System.Windows.Forms.Timer;

    /// <summary>
    /// Owner-drawn list of status items. The items and their layouts live in a ResolutionManager;
    /// the list draws the visible ones at the scroll offset, selects on tap, scrolls by dragging
    /// and keeps moving after a flick until friction stops it.
    /// </summary>
    public class StatusListBox : UserControl, IStatusListControl, IFontRepository
    {
        /// <summary>
        /// Pixels the stylus must move vertically from where it went down before a press becomes a
        /// drag. Below that, a tap-and-hold can still open the menu.
        /// </summary>
        private const int kDragThreshold = 8;
        /// <summary>
        /// Milliseconds between flick steps. It is also the time each step multiplies the velocity
        /// by, and a release that comes more than twice this after the last move does not flick.
        /// </summary>
        private const int kFlickInterval = 40;
        /// <summary>
        /// Each flick step keeps 90% of the velocity, so after n steps the velocity is 0.9^n of the
        /// release speed.
        /// </summary>
        private const float kFlickFriction = 0.9f;
        /// <summary>
        /// Pixels per millisecond, after the speed modifier, below which a flick stops. A release
        /// at 1 px/ms stops after 29 steps, since 0.9^29 is about 0.047.
        /// </summary>
        private const float kMinFlickVelocity = 0.05f;
        /// <summary>
        /// Milliseconds the stylus must stay down on an item without dragging before its menu
        /// opens.
        /// </summary>
        private const int kHoldInterval = 600;

        public event IStatusListControlHandler.SelectedItemChangedHandler SelectedItemChanged;
        public event IStatusListControlHandler.ItemDoubleClickedHandler ItemDoubleClicked;
        public event IStatusListControlHandler.FlickStartedHandler FlickStarted;
        public event IStatusListControlHandler.FlickFinishedHandler FlickFinished;

        /// <summary>
        /// Owns the items and caches their layout for each client size; every query passes the size
        /// it wants.
        /// </summary>
        private ResolutionManager fItems;
        /// <summary>
        /// Width reserved at the right for the scrollbar when the content is taller than the view.
        /// </summary>
        private int fScrollbarWidth;
        private IStatusListControlItem fSelected;
        private bool fHighlightSelection = true;
        private IStatusListControlMenuCreator fMenuCreator;
        private IStatusListControlHandler.BackgroundResizeHandler fBackgroundResizeHandler;
        /// <summary>
        /// Scales both the distance of each flick step and the stop test, so it sets how far a
        /// flick carries. The drag itself ignores it and follows the stylus one to one.
        /// </summary>
        private float fScrollSpeedModifier = 1f;

        private Font fUsernameFont;
        private Font fDateFont;
        /// <summary>
        /// Off-screen image reused between paints and recreated only when the client size changes.
        /// </summary>
        private Bitmap fBuffer;

        /// <summary>
        /// Distance in pixels from the top of the first item to the top of the control.
        /// </summary>
        private int fOffset;
        /// <summary>
        /// Stylus Y and scroll offset at the press. A drag computes the offset from these, so the
        /// content moves one pixel for each pixel the stylus moves.
        /// </summary>
        private int fMouseDownY;
        private int fMouseDownOffset;
        /// <summary>
        /// Position and TickCount of the last move, from which the release velocity is measured.
        /// </summary>
        private int fLastY;
        private int fLastTime;
        /// <summary>
        /// Becomes true once the press has moved past kDragThreshold, and stays true until mouse
        /// up.
        /// </summary>
        private bool fDragging;
        /// <summary>
        /// Pixels per millisecond; positive moves the content up.
        /// </summary>
        private float fVelocity;
        /// <summary>
        /// Drives the flick steps. Whether it is enabled is how StopFlick knows a flick is running.
        /// </summary>
        private Timer fFlick;
        private Timer fHold;
        /// <summary>
        /// Where the press landed, so the menu opens there even if the stylus drifted within the
        /// threshold.
        /// </summary>
        private Point fHoldPoint;

        public StatusListBox()
        {
            // The scrollbar width is needed before the ResolutionManager is created, because the
            // manager takes it when it is constructed.
            fScrollbarWidth = GUI.GetScrollBarWidth();
            fItems = new ResolutionManager(this, fScrollbarWidth);

            fFlick = new Timer();
            fFlick.Interval = kFlickInterval;
            fFlick.Tick += new EventHandler(fFlick_Tick);

            fHold = new Timer();
            fHold.Interval = kHoldInterval;
            fHold.Tick += new EventHandler(fHold_Tick);

            // Bold and italic copies of the control font. They are replaced in OnFontChanged and
            // disposed with the list.
            fUsernameFont = new Font(Font.Name, Font.Size, FontStyle.Bold);
            fDateFont = new Font(Font.Name, Font.Size, FontStyle.Italic);
        }

        #region IContainerControl<IStatusListControlItem> Members

        public void AddItem(IStatusListControlItem item)
        {
            fItems.AddItem(item);
        }

        public void AddItem(IStatusListControlItem item, int index)
        {
            fItems.AddItem(item, index);
        }

        public void AddItems(IStatusListControlItem[] items)
        {
            fItems.AddItems(items);
        }

        public void AddItems(IStatusListControlItem[] items, int index)
        {
            fItems.AddItems(items, index);
        }

        public int CountItems()
        {
            return fItems.CountItems();
        }

        public IStatusListControlItem ItemAt(int index)
        {
            return fItems.ItemAt(index);
        }

        public bool RemoveItemAt(int index)
        {
            // The selection is cleared before the removal, so SelectedItemChanged fires while the
            // item is still in the list.
            this.Removed(fItems.ItemAt(index));
            return fItems.RemoveItemAt(index);
        }

        public bool RemoveItem(IStatusListControlItem item)
        {
            this.Removed(item);
            return fItems.RemoveItem(item);
        }

        public void ClearItems()
        {
            fItems.ClearItems();
            // Setting null fires SelectedItemChanged only if something was selected.
            this.SelectedItem = null;
        }

        public bool Contains(Predicate<IStatusListControlItem> match)
        {
            return fItems.Contains(match);
        }

        public IStatusListControlItem FindFirst(Predicate<IStatusListControlItem> match)
        {
            return fItems.FindFirst(match);
        }

        public int IndexOf(IStatusListControlItem item)
        {
            return fItems.IndexOf(item);
        }

        #endregion

        #region IStatusListControl Members

        public void SortItems(IComparer<IStatusListControlItem> sorter, bool reverse)
        {
            fItems.SortItems(sorter, reverse);
        }

        public void DrawItems()
        {
            this.Refresh();
        }

        /// <summary>
        /// Lays out the current size if it is new, and again at the other width when items added
        /// or removed since have changed whether the scrollbar is needed.
        /// </summary>
        public void ReflowItems()
        {
            fItems.RegisterResolution(this.ClientSize);
            fItems.ReflowIfRequired(this.ClientSize);
        }

        /// <summary>
        /// Measures every item again, e.g. once avatars of another size have arrived.
        /// </summary>
        public void ForceReflowItems()
        {
            fItems.RegisterResolution(this.ClientSize);
            fItems.ForceReflowItems();
            fItems.ReflowIfRequired(this.ClientSize);
        }

        public IStatusListControlItem SelectedItem
        {
            get { return fSelected; }
            set
            {
                // Assigning the current item again does nothing, so handlers run only on a real
                // change.
                if (value != fSelected)
                {
                    fSelected = value;
                    if (SelectedItemChanged != null)
                    {
                        SelectedItemChanged(this, value);
                    }
                }
            }
        }

        /// <summary>
        /// Selects the item and scrolls just far enough to show all of it.
        /// </summary>
        public void ScrollToItem(IStatusListControlItem item)
        {
            int index = fItems.IndexOf(item);
            if (index >= 0)
            {
                this.SelectedItem = item;

                fItems.RegisterResolution(this.ClientSize);
                ListItemInfo info = fItems.ListItemInfoAt(this.ClientSize, index);
                if (info != null)
                {
                    // An item above the view is brought to the top edge, and one hanging below is
                    // brought to the bottom edge. For example, top 300, height 60 and view height
                    // 200 give offset 160. An item already in full view leaves the offset alone.
                    if (info.Top < fOffset)
                    {
                        this.ScrollTo(info.Top);
                    }
                    else if (info.Top + info.Height > fOffset + this.ClientSize.Height)
                    {
                        this.ScrollTo(info.Top + info.Height - this.ClientSize.Height);
                    }
                }
            }
        }

        public int RequiredHeight()
        {
            fItems.RegisterResolution(this.ClientSize);
            return fItems.RequiredHeight(this.ClientSize);
        }

        public bool HighlightSelection
        {
            get { return fHighlightSelection; }
            set { fHighlightSelection = value; }
        }

        public IStatusListControlMenuCreator MenuCreator
        {
            get { return fMenuCreator; }
            set { fMenuCreator = value; }
        }

        public IStatusListControlHandler.BackgroundResizeHandler BackgroundResizeHandler
        {
            get { return fBackgroundResizeHandler; }
            set { fBackgroundResizeHandler = value; }
        }

        public float ScrollSpeedModifier
        {
            get { return fScrollSpeedModifier; }
            set { fScrollSpeedModifier = value; }
        }

        #endregion

        #region IFontRepository Members

        public Font NormalFont
        {
            get { return this.Font; }
        }

        public Font UsernameFont
        {
            get { return fUsernameFont; }
        }

        public Font DateFont
        {
            get { return fDateFont; }
        }

        /// <summary>
        /// The fonts belong to the list and are disposed with it.
        /// </summary>
        public bool CallerMustDisposeFonts
        {
            get { return false; }
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Left empty because OnPaint covers the whole client area from the buffer, so painting a
        /// background first would only flash.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Draws into a bitmap the size of the control and copies it out in one go, so the items
        /// never flicker while they are painted one by one.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Size size = this.ClientSize;
            // A client area of zero or one pixel draws nothing, since a Bitmap cannot have a zero
            // dimension.
            if (size.Width * size.Height > 1)
            {
                if (fBuffer == null || fBuffer.Size != size)
                {
                    if (fBuffer != null)
                    {
                        fBuffer.Dispose();
                    }
                    fBuffer = new Bitmap(size.Width, size.Height);
                }

                using (Graphics gfx = Graphics.FromImage(fBuffer))
                {
                    this.Draw(gfx, size);
                }
                e.Graphics.DrawImage(fBuffer, 0, 0);
            }
            base.OnPaint(e);
        }

        private void Draw(Graphics gfx, Size size)
        {
            // Item tops here are measured from the top of the first item; subtracting fOffset
            // below moves them into view coordinates.
            List<ListItemInfo> layout = fItems.LayoutForResolution(size);
            int required = fItems.RequiredHeight(size);
            bool scrollbar = fItems.VerticalScrollbarRequired(size);
            // Items are drawn narrower whenever the scrollbar column is shown.
            int width = scrollbar ? size.Width - fScrollbarWidth : size.Width;

            // Clamped again on each paint, because items may have been removed or the control
            // resized since the offset was set.
            fOffset = this.Clamp(fOffset);

            using (Brush back = new SolidBrush(this.BackColor))
            {
                gfx.FillRectangle(back, 0, 0, size.Width, size.Height);
            }

            for (int n = 0; n < layout.Count; ++n)
            {
                ListItemInfo info = layout[n];
                int top = info.Top - fOffset;
                // Only items flagged to draw that overlap the view by at least one pixel are
                // painted. The even-row flag comes from the layout index, so the alternation stays
                // fixed while scrolling.
                if (info.Draw && top + info.Height > 0 && top < size.Height)
                {
                    info.Item.Draw(this, gfx, new Rectangle(0, top, width, info.Height), n % 2 == 0,
                        fHighlightSelection && info.Item == fSelected, info.Store);
                }
            }

            // The scrollbar only shows where the view is; dragging the list does the scrolling.
            if (scrollbar)
            {
                // The thumb height is the view's share of the content, and never less than the
                // scrollbar width: view 200 and content 800 give 50. Its top runs from 0 at offset
                // 0 to the view height minus the thumb at the largest offset, so offset 300 of 600
                // gives 150*300/600 = 75.
                int thumbHeight = Math.Max(fScrollbarWidth, size.Height * size.Height / required);
                int thumbTop = (size.Height - thumbHeight) * fOffset / Math.Max(1, required - size.Height);
                gfx.FillRectangle(SystemBrushes.ControlLight, width, 0, fScrollbarWidth, size.Height);
                gfx.FillRectangle(SystemBrushes.ControlDark, width + 2, thumbTop, fScrollbarWidth - 4, thumbHeight);
            }
        }

        private int Clamp(int offset)
        {
            // When the content is shorter than the view, the upper bound is negative and Max makes
            // the offset 0.
            return Math.Max(0, Math.Min(offset, this.RequiredHeight() - this.ClientSize.Height));
        }

        private void ScrollTo(int offset)
        {
            fOffset = this.Clamp(offset);
            this.DrawItems();
        }

        #endregion

        #region Input

        /// <summary>
        /// A tap selects the item under the stylus; holding it there without dragging opens the
        /// menu creator's menu for that item.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.Focus();
            // A press during a flick stops it and raises FlickFinished.
            this.StopFlick();

            fMouseDownY = fLastY = e.Y;
            fMouseDownOffset = fOffset;
            fLastTime = Environment.TickCount;
            fVelocity = 0;
            fDragging = false;

            int index = fItems.ItemIndexAtPoint(this.ClientSize, new Point(e.X, e.Y), -fOffset);
            IStatusListControlItem item = fItems.ItemAt(index);
            if (item != null)
            {
                // The item is selected on the press itself, before it is known whether the press
                // will become a drag.
                this.SelectedItem = item;
                this.DrawItems();

                fHoldPoint = new Point(e.X, e.Y);
                // The hold timer only runs when there is a menu creator to ask.
                fHold.Enabled = fMenuCreator != null;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left)
            {
                // Crossing the threshold cancels the pending hold menu and raises FlickStarted
                // once per press.
                if (!fDragging && Math.Abs(e.Y - fMouseDownY) > kDragThreshold)
                {
                    fDragging = true;
                    fHold.Enabled = false;
                    if (FlickStarted != null)
                    {
                        FlickStarted(this);
                    }
                }

                if (fDragging)
                {
                    int now = Environment.TickCount;
                    if (now != fLastTime)
                    {
                        // Velocity comes from the latest move only: a 12-pixel move up over 20 ms
                        // gives 0.6 px/ms. A move in the same tick keeps the previous value
                        // instead of dividing by zero.
                        fVelocity = (float)(fLastY - e.Y) / (now - fLastTime);
                    }
                    fLastY = e.Y;
                    fLastTime = now;

                    // The offset is recomputed from the press point each time, so the content
                    // stays under the stylus wherever it is not clamped.
                    this.ScrollTo(fMouseDownOffset + fMouseDownY - e.Y);
                }
            }
        }

        /// <summary>
        /// Letting go of a drag that was still moving keeps the list scrolling.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            fHold.Enabled = false;
            if (fDragging)
            {
                fDragging = false;
                // A drag that stopped before the stylus was lifted does not flick.
                if (Environment.TickCount - fLastTime > 2 * kFlickInterval)
                {
                    fVelocity = 0;
                }
                // The first step runs at once. A zero velocity stops the timer within that same
                // step, so FlickFinished still follows FlickStarted.
                fFlick.Enabled = true;
                this.fFlick_Tick(fFlick, EventArgs.Empty);
            }
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            if (fSelected != null && ItemDoubleClicked != null)
            {
                ItemDoubleClicked(this, fSelected);
            }
        }

        private void fFlick_Tick(object sender, EventArgs e)
        {
            int old = fOffset;
            // Moves by the velocity times the step interval: 0.6 px/ms with modifier 1 over 40 ms
            // moves 24 pixels, truncated to whole pixels.
            this.ScrollTo(fOffset + (int)(fVelocity * fScrollSpeedModifier * fFlick.Interval));
            fVelocity *= kFlickFriction;

            // Also stops when clamping holds the offset still, which is how a flick that hits
            // either end ends.
            if (fOffset == old || Math.Abs(fVelocity * fScrollSpeedModifier) < kMinFlickVelocity)
            {
                this.StopFlick();
            }
        }

        private void StopFlick()
        {
            // FlickFinished fires only when a running flick is stopped, not on every call.
            if (fFlick.Enabled)
            {
                fFlick.Enabled = false;
                if (FlickFinished != null)
                {
                    FlickFinished(this);
                }
            }
        }

        /// <summary>
        /// The stylus stayed on the selected item long enough: its menu opens where it was put
        /// down.
        /// </summary>
        private void fHold_Tick(object sender, EventArgs e)
        {
            fHold.Enabled = false;
            // fSelected is the item chosen on the press. A null or empty result from the creator
            // shows no menu.
            ICollection<MenuItem> items = fMenuCreator.Generate(this, fSelected);
            if (items != null && items.Count > 0)
            {
                using (ContextMenu menu = new ContextMenu())
                {
                    foreach (MenuItem menuItem in items)
                    {
                        menu.MenuItems.Add(menuItem);
                    }
                    menu.Show(this, fHoldPoint);
                }
            }
        }

        #endregion

        private void Removed(IStatusListControlItem item)
        {
            if (item != null && item == fSelected)
            {
                this.SelectedItem = null;
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // The old derived fonts are disposed here, because CallerMustDisposeFonts tells users
            // that the list owns them.
            fUsernameFont.Dispose();
            fDateFont.Dispose();
            fUsernameFont = new Font(Font.Name, Font.Size, FontStyle.Bold);
            fDateFont = new Font(Font.Name, Font.Size, FontStyle.Italic);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (fBackgroundResizeHandler != null)
            {
                // The handler gets the new client size before the repaint is queued.
                fBackgroundResizeHandler(this, this.ClientSize);
            }
            this.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                fFlick.Dispose();
                fHold.Dispose();
                fUsernameFont.Dispose();
                fDateFont.Dispose();
                if (fBuffer != null)
                {
                    fBuffer.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
