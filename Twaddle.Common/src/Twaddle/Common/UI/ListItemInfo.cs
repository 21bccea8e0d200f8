/*
 * Holds the per-entry state for one status list item: the wrapped item, fixed at construction,
 * plus a mutable top position, height, draw flag and layout store.
 */
using System;
using System.Collections.Generic;
using System.Text;
using OpenNETCF.Drawing;

namespace Twaddle.Common.UI
{
    internal sealed class ListItemInfo
    {
        /// <summary>
        /// Set only in the constructor and exposed without a setter, so the wrapped item cannot
        /// change afterwards.
        /// </summary>
        private IStatusListControlItem fItem;
        private int fTop;
        private int fHeight;
        private bool fDraw;
        private IStatusListControlLayoutStore fStore;

        /// <summary>
        /// Top and Height start at zero, Draw at false and Store at null until a caller sets them.
        /// </summary>
        public ListItemInfo(IStatusListControlItem item)
        {
            fItem = item;
            fTop = 0;
            fHeight = 0;
            fDraw = false;
            fStore = null;
        }

        public IStatusListControlItem Item
        {
            get { return fItem; }
        }

        public int Top
        {
            get { return fTop; }
            set { fTop = value; }
        }

        public int Height
        {
            get { return fHeight; }
            set { fHeight = value; }
        }

        public bool Draw
        {
            get { return fDraw; }
            set { fDraw = value; }
        }

        /// <summary>
        /// This stays null until something assigns it.
        /// </summary>
        public IStatusListControlLayoutStore Store
        {
            get { return fStore; }
            set { fStore = value; }
        }
    }
}
