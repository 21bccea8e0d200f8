/*
 * Keeps one master list of status list items and, for each registered viewport size, a cached
 * layout that stores every item's top, height and layout store as measured at that size's width.
 * Items that are inserted, removed or sorted change the master list first, and the same change is
 * then made at the same indices in every cached layout, so index n means the same item everywhere.
 * A new layout is measured at full width first and, if its content is taller than the viewport,
 * measured again with the scrollbar width taken off. Hit-testing, required height and scrollbar
 * queries then read the cached tops and heights. Almost every method locks the master list, and
 * that lock also guards the per-size dictionary and its layouts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Twaddle.Common.UI
{
    internal sealed class ResolutionManager
    {
        /// <summary>
        /// The control passed to each item's PerformLayout when an item is measured.
        /// </summary>
        IStatusListControl fControl;
        /// <summary>
        /// One layout per viewport size. Each layout's list runs parallel to fItem.
        /// </summary>
        Dictionary<Size, ResolutionInfo> fResolutionItem = new Dictionary<Size, ResolutionInfo>();
        /// <summary>
        /// The master item order. It also serves as the lock object for all shared state here.
        /// </summary>
        List<IStatusListControlItem> fItem = new List<IStatusListControlItem>();
        /// <summary>
        /// Width subtracted from a viewport's width whenever that layout needs a vertical
        /// scrollbar.
        /// </summary>
        int fScrollbarWidth;

        /// <summary>
        /// The layout for one viewport size. ScrollbarRequired records whether the items were last
        /// laid out at the narrower width, with room left for a scrollbar.
        /// </summary>
        private sealed class ResolutionInfo
        {
            Size fSize;
            bool fScrollbarRequired;
            List<ListItemInfo> fItem;

            public ResolutionInfo(Size size)
            {
                fSize = size;
                fScrollbarRequired = false;
                fItem = new List<ListItemInfo>();
            }

            public void RecalculateItems(IStatusListControl control)
            {
                this.RecalculateItems(control, 0);
            }

            public void RecalculateItems(IStatusListControl control, int scrollbarWidth)
            {
                this.RecalculateItems(control, scrollbarWidth, false);
            }

            /// <summary>
            /// Walks the items in order. Each item's top is the sum of the heights above it; each
            /// item gets a fresh layout store and a height measured at the viewport width minus
            /// scrollbarWidth. With abortIfOverflow and no scrollbar width, the walk stops at the
            /// first item whose bottom passes the viewport height, because the caller will measure
            /// again with the scrollbar. For example, with a height of 100 and items 40, 50 and 30
            /// high, the walk stops after the third (120) and the items after it keep their old
            /// values.
            /// </summary>
            public void RecalculateItems(IStatusListControl control, int scrollbarWidth, bool abortIfOverflow)
            {
                int currHeight = 0;

                // The bitmap only supplies a Graphics for measuring, so its width (viewport width
                // minus scrollbarWidth) has to stay positive.
                using (Bitmap bmp = new Bitmap(fSize.Width - scrollbarWidth, fSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb))
                {
                    using (Graphics gfx = Graphics.FromImage(bmp))
                    {
                        foreach (ListItemInfo item in fItem)
                        {
                            item.Top = currHeight;
                            item.Store = item.Item.LayoutStore();
                            item.Height = item.Item.PerformLayout(control, gfx, fSize.Width - scrollbarWidth, item.Store);
                            item.Draw = true;

                            currHeight += item.Height;

                            if (abortIfOverflow && scrollbarWidth == 0
                                && currHeight > fSize.Height)
                            {
                                break;
                            }
                        }
                    }
                }

                // Taller content than the viewport means the layout needs a scrollbar. After a
                // pass that stopped early, this is always true.
                this.ScrollbarRequired = (currHeight > fSize.Height);
            }

            /// <summary>
            /// Restacks tops from the existing heights without measuring again; only valid when the
            /// width has not changed. The scrollbar flag keeps the width the items were measured
            /// at, so ReflowIfRequired can tell when the new extent needs the other width.
            /// </summary>
            public void RecalculateOffsets()
            {
                int currOffset = 0;

                foreach (ListItemInfo item in fItem)
                {
                    item.Top = currOffset;
                    currOffset += item.Height;
                }
            }

            #region Properties
            public Size Size
            {
                get { return fSize; }
                set { fSize = value; }
            }

            public bool ScrollbarRequired
            {
                get { return fScrollbarRequired; }
                set { fScrollbarRequired = value; }
            }

            public List<ListItemInfo> Items
            {
                get { return fItem; }
                set { fItem = value; }
            }
            #endregion
        }

        /// <summary>
        /// Adapts an item comparer so the per-size ListItemInfo lists can be sorted into the same
        /// order as the master list.
        /// </summary>
        private sealed class ListItemInfoComparerWrapper : IComparer<ListItemInfo>
        {
            IComparer<IStatusListControlItem> fComparer;

            public ListItemInfoComparerWrapper(IComparer<IStatusListControlItem> comparer)
            {
                fComparer = comparer;
            }

            #region IComparer<ListItemInfo> Members

            public int Compare(ListItemInfo x, ListItemInfo y)
            {
                return fComparer.Compare(x.Item, y.Item);
            }

            #endregion
        }

        public ResolutionManager(IStatusListControl control, int scrollbarWidth)
        {
            fControl = control;
            fScrollbarWidth = scrollbarWidth;
        }

        /// <summary>
        /// Sorts the master list and every layout with the same comparer, reversing each when
        /// asked, so that indices stay aligned. Widths do not change, so only the tops are
        /// restacked and nothing is measured again.
        /// </summary>
        public void SortItems(IComparer<IStatusListControlItem> sorter, bool reverse)
        {
            lock (fItem)
            {
                fItem.Sort(sorter);
                if (reverse)
                {
                    fItem.Reverse();
                }

                ListItemInfoComparerWrapper wrapper = new ListItemInfoComparerWrapper(sorter);
                foreach (ResolutionInfo resInfo in fResolutionItem.Values)
                {
                    resInfo.Items.Sort(wrapper);
                    if (reverse)
                    {
                        resInfo.Items.Reverse();
                    }
                    resInfo.RecalculateOffsets();
                }
            }
        }

        /// <summary>
        /// Returns the cached list itself rather than a copy, so the caller sees later insertions
        /// and removals for that size.
        /// </summary>
        public List<ListItemInfo> LayoutForResolution(Size size)
        {
            List<ListItemInfo> items = null;
            lock (fItem)
            {
                if (fResolutionItem.ContainsKey(size))
                {
                    items = fResolutionItem[size].Items;
                }
                else
                {
                    // For a size of zero or one pixel nothing gets registered, and null is
                    // returned.
                    this.RegisterResolution(size);
                    if (fResolutionItem.ContainsKey(size))
                    {
                        items = fResolutionItem[size].Items;
                    }
                }
            }
            return items;
        }

        public void RegisterResolution(Size size)
        {
            // The product rules out degenerate sizes: 1x1 gives 1 and is skipped, while 2x1 gives
            // 2 and is registered.
            if (size.Width * size.Height > 1)
            {
                lock (fItem)
                {
                    if (!fResolutionItem.ContainsKey(size))
                    {
                        // create the layout store and size for each item
                        List<ListItemInfo> list = new List<ListItemInfo>();
                        foreach (IStatusListControlItem item in fItem)
                        {
                            ListItemInfo info = new ListItemInfo(item);
                            info.Store = item.LayoutStore();
                            // Draw stays false for any item that the first measuring pass skips
                            // after an overflow.
                            info.Draw = false;
                            list.Add(info);
                        }

                        // calculate the height of each item
                        ResolutionInfo resInfo = new ResolutionInfo(size);
                        resInfo.Items = list;
                        // First pass at full width. It stops early once the content overflows,
                        // because a scrollbar will be needed anyway.
                        resInfo.RecalculateItems(fControl, 0, true);

                        // if we need to recalculate with a scrollbar, do it now
                        if (resInfo.ScrollbarRequired)
                        {
                            // The second pass uses a non-zero scrollbar width, so the early stop
                            // does not apply and every item gets measured.
                            resInfo.RecalculateItems(fControl, fScrollbarWidth, true);
                        }

                        fResolutionItem[size] = resInfo;
                    }
                }
            }
        }

        /// <summary>
        /// offset is the y position of the first item in the point's coordinates, for example minus
        /// the scroll position. The comparisons are strict, so a point exactly on a boundary
        /// between items matches neither. With an offset of -30 and heights 50 and 40, a y of 25
        /// misses the first item (-30 to 20) and hits the second (20 to 60), giving 1. The result
        /// is -1 for an unregistered size or a miss.
        /// </summary>
        public int ItemIndexAtPoint(Size size, Point point, int offset)
        {
            int index = -1;

            lock (fItem)
            {
                if (fResolutionItem.ContainsKey(size))
                {
                    List<ListItemInfo> layout = fResolutionItem[size].Items;
                    for (int n = 0; n < layout.Count; ++n)
                    {
                        ListItemInfo info = layout[n];
                        if (point.Y > offset && point.Y < offset + info.Height)
                        {
                            index = n;
                            break;
                        }
                        offset += info.Height;
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// The bottom of the last item, which is the total scrollable height. It is zero for an
        /// unregistered size or an empty list.
        /// </summary>
        public int RequiredHeight(Size size)
        {
            int requiredHeight = 0;

            lock (fItem)
            {
                if (fResolutionItem.ContainsKey(size))
                {
                    List<ListItemInfo> layout = fResolutionItem[size].Items;
                    if (layout.Count > 0)
                    {
                        ListItemInfo info = layout[layout.Count - 1];
                        requiredHeight = info.Top + info.Height;
                    }
                }
            }

            return requiredHeight;
        }

        public bool VerticalScrollbarRequired(Size size)
        {
            bool requiresScrollbar = false;
            lock (fItem)
            {
                if (fResolutionItem.ContainsKey(size))
                {
                    requiresScrollbar = fResolutionItem[size].ScrollbarRequired;
                }
            }
            return requiresScrollbar;
        }

        /// <summary>
        /// Works out from the current tops and heights whether a scrollbar is needed. It measures
        /// again only when that answer differs from the width the layout was measured at, and this
        /// pass never stops early.
        /// </summary>
        public void ReflowIfRequired(Size size)
        {
            lock (fItem)
            {
                if (fResolutionItem.ContainsKey(size))
                {
                    ResolutionInfo resInfo = fResolutionItem[size];
                    bool required = this.VerticalScrollbarRequired(resInfo.Items, size);
                    if (required != resInfo.ScrollbarRequired)
                    {
                        // Measuring at the other width also sets ScrollbarRequired again from the
                        // new total height.
                        resInfo.RecalculateItems(fControl, required ? fScrollbarWidth : 0);
                    }
                }
            }
        }

        /// <summary>
        /// Measures every layout again at full width. ScrollbarRequired then records whether the
        /// content overflows at that width.
        /// </summary>
        public void ReflowItems()
        {
            lock (fItem)
            {
                foreach (ResolutionInfo info in fResolutionItem.Values)
                {
                    info.RecalculateItems(fControl);
                }
            }
        }

        /// <summary>
        /// Unlike ReflowIfRequired, this measures every layout again even when the scrollbar
        /// decision has not changed.
        /// </summary>
        public void ForceReflowItems()
        {
            lock (fItem)
            {
                foreach (ResolutionInfo info in fResolutionItem.Values)
                {
                    bool required = this.VerticalScrollbarRequired(info.Items, info.Size);
                    info.RecalculateItems(fControl, required ? fScrollbarWidth : 0);
                }
            }
        }

        /// <summary>
        /// The index is checked against the master list; that check also covers the layouts because
        /// they share its indices.
        /// </summary>
        public ListItemInfo ListItemInfoAt(Size size, int index)
        {
            ListItemInfo info = null;

            lock (fItem)
            {
                if (index >= 0 && index < fItem.Count)
                {
                    if (fResolutionItem.ContainsKey(size))
                    {
                        info = fResolutionItem[size].Items[index];
                    }
                }
            }

            return info;
        }

        public void DiscardOtherResolutions(Size keep)
        {
            lock (fItem)
            {
                // The keys are copied first, because removing entries while enumerating the
                // dictionary's own key collection would throw.
                List<Size> keys = new List<Size>(fResolutionItem.Keys);
                foreach (Size s in keys)
                {
                    if (s != keep)
                    {
                        fResolutionItem.Remove(s);
                    }
                }
            }
        }

        #region List management
        public void AddItem(IStatusListControlItem item)
        {
            this.AddItem(item, 0);
        }

        /// <summary>
        /// An index outside the list makes Insert throw before any layout is touched. index 0 puts
        /// the item at the top.
        /// </summary>
        public void AddItem(IStatusListControlItem item, int index)
        {
            lock (fItem)
            {
                fItem.Insert(index, item);

                List<Size> keys = new List<Size>(fResolutionItem.Keys);
                foreach (Size s in keys)
                {
                    ResolutionInfo info = fResolutionItem[s];
                    int width = s.Width;
                    if (info.ScrollbarRequired)
                    {
                        // The new item is measured at the width each layout currently uses. The
                        // scrollbar decision is not reconsidered here; ReflowIfRequired can do
                        // that afterwards.
                        width -= fScrollbarWidth;
                    }
                    // A 1x1 bitmap is enough here, because it only provides a Graphics for
                    // measuring.
                    using (Bitmap bmp = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppRgb))
                    {
                        using (Graphics gfx = Graphics.FromImage(bmp))
                        {
                            List<ListItemInfo> list = info.Items;
                            ListItemInfo newInfo = new ListItemInfo(item);
                            newInfo.Store = item.LayoutStore();
                            newInfo.Top = 0;
                            newInfo.Height = item.PerformLayout(fControl, gfx, width, newInfo.Store);
                            newInfo.Draw = true;
                            list.Insert(index, newInfo);
                            // Restacks every top below the insertion point from the existing
                            // heights.
                            info.RecalculateOffsets();
                            info.Items = list;
                        }
                    }
                }
            }
        }

        public void AddItems(IStatusListControlItem[] items)
        {
            this.AddItems(items, 0);
        }

        /// <summary>
        /// Inserts the block into the master list and, at the same position, into each layout.
        /// </summary>
        public void AddItems(IStatusListControlItem[] items, int index)
        {
            lock (fItem)
            {
                int i = 0;
                foreach (IStatusListControlItem item in items)
                {
                    fItem.Insert(index + i, item);
                    ++i;
                }

                List<Size> keys = new List<Size>(fResolutionItem.Keys);
                foreach (Size s in keys)
                {
                    ResolutionInfo info = fResolutionItem[s];
                    List<ListItemInfo> list = info.Items;

                    int width = s.Width;
                    // Counts only the heights of the new items, not those already in the layout.
                    int currHeight = 0;
                    bool currentlyUsingScrollbar = info.ScrollbarRequired;
                    bool lastItem = false;
                    i = 0;

                    if (currentlyUsingScrollbar)
                    {
                        width -= fScrollbarWidth;
                    }

                    // The bitmap width is the width actually used for measuring, so it has to stay
                    // positive.
                    using (Bitmap bmp = new Bitmap(width, s.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb))
                    {
                        using (Graphics gfx = Graphics.FromImage(bmp))
                        {
                            foreach (IStatusListControlItem item in items)
                            {
                                ListItemInfo newInfo = new ListItemInfo(item);
                                // After the running height overflows a layout that has no
                                // scrollbar, the remaining items go in without being measured. For
                                // example, with a height of 100 and new items 60, 50 and 30, the
                                // third one is only inserted.
                                if (!lastItem)
                                {
                                    newInfo.Top = currHeight;
                                    newInfo.Store = item.LayoutStore();
                                    newInfo.Height = item.PerformLayout(fControl, gfx, width, newInfo.Store);
                                    newInfo.Draw = true;
                                    currHeight += newInfo.Height;
                                }
                                list.Insert(index + i, newInfo);
                                ++i;

                                if (!currentlyUsingScrollbar && currHeight > s.Height)
                                {
                                    lastItem = true;
                                }
                            }
                        }
                    }
                    info.Items = list;

                    if (lastItem)
                    {
                        // The overflow means a scrollbar is now needed, so the whole layout is
                        // measured again at the narrower width, and that also fills in the skipped
                        // items.
                        info.RecalculateItems(fControl, fScrollbarWidth, false);
                    }
                    else
                    {
                        info.RecalculateOffsets();
                    }
                }
            }
        }
        #endregion

        #region List queries
        public int CountItems()
        {
            return fItem.Count;
        }

        public IStatusListControlItem ItemAt(int index)
        {
            IStatusListControlItem item = null;
            lock (fItem)
            {
                if (index >= 0 && index < fItem.Count)
                {
                    item = fItem[index];
                }
            }
            return item;
        }

        /// <summary>
        /// The same index is removed from every layout, then the tops are restacked.
        /// ScrollbarRequired is left unchanged.
        /// </summary>
        public bool RemoveItemAt(int index)
        {
            bool success = false;

            lock (fItem)
            {
                if (index >= 0 && index < fItem.Count)
                {
                    success = true;

                    fItem.RemoveAt(index);
                    foreach (ResolutionInfo info in fResolutionItem.Values)
                    {
                        info.Items.RemoveAt(index);
                        info.RecalculateOffsets();
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Only the first match is removed, because IndexOf finds the first occurrence by equality.
        /// </summary>
        public bool RemoveItem(IStatusListControlItem item)
        {
            bool success = false;

            lock (fItem)
            {
                int index = fItem.IndexOf(item);
                if (index >= 0)
                {
                    success = true;

                    fItem.RemoveAt(index);
                    foreach (ResolutionInfo info in fResolutionItem.Values)
                    {
                        info.Items.RemoveAt(index);
                        info.RecalculateOffsets();
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// The sizes stay registered with empty layouts, so items added later are laid out for
        /// them.
        /// </summary>
        public void ClearItems()
        {
            lock (fItem)
            {
                fItem.Clear();
                foreach (ResolutionInfo info in fResolutionItem.Values)
                {
                    info.Items.Clear();
                }
            }
        }

        public bool Contains(Predicate<IStatusListControlItem> predicate)
        {
            bool found = false;

            lock (fItem)
            {
                found = fItem.Exists(predicate);
            }

            return found;
        }

        public IStatusListControlItem FindFirst(Predicate<IStatusListControlItem> predicate)
        {
            IStatusListControlItem item = null;

            lock (fItem)
            {
                item = fItem.Find(predicate);
            }

            return item;
        }

        public List<IStatusListControlItem> FindAll(Predicate<IStatusListControlItem> predicate)
        {
            List<IStatusListControlItem> list = new List<IStatusListControlItem>();

            lock (fItem)
            {
                list = fItem.FindAll(predicate);
            }

            return list;
        }

        public int IndexOf(IStatusListControlItem item)
        {
            return this.IndexOf(item, 0);
        }

        public int IndexOf(IStatusListControlItem item, int startingIndex)
        {
            int index = -1;

            lock (fItem)
            {
                // List.IndexOf throws ArgumentOutOfRangeException if startingIndex is past the end
                // of the list.
                index = fItem.IndexOf(item, startingIndex);
            }

            return index;
        }

        public int IndexOf(Predicate<IStatusListControlItem> predicate)
        {
            return this.IndexOf(predicate, 0);
        }

        public int IndexOf(Predicate<IStatusListControlItem> predicate, int startingIndex)
        {
            int index = -1;

            lock (fItem)
            {
                // FindIndex also throws ArgumentOutOfRangeException when startingIndex is outside
                // the list.
                index = fItem.FindIndex(startingIndex, predicate);
            }

            return index;
        }
        #endregion

        #region Private helper methods
        /// <summary>
        /// Judges overflow from the bottom of the last item using the stacked tops and heights. An
        /// empty list never needs a scrollbar.
        /// </summary>
        private bool VerticalScrollbarRequired(List<ListItemInfo> list, Size size)
        {
            bool required = false;
            if (list.Count > 0)
            {
                ListItemInfo curr = list[list.Count - 1];
                if (curr.Top + curr.Height > size.Height)
                {
                    required = true;
                }
            }
            return required;
        }
        #endregion
    }
}
