using System;
using System.Collections.Generic;

namespace Twaddle.Common.UI.ListControlItem
{
    /// <summary>
    /// Sorts on the internal Status object in the StatusListControlItem
    /// </summary>
    public class StatusListControlItemComparer : IComparer<IStatusListControlItem>
    {
        #region IComparer<IStatusListControlItem> Members

        /// <summary>
        /// Orders by creation time, oldest first; items that are not StatusListControlItem sort
        /// after those that are.
        /// </summary>
        public int Compare(IStatusListControlItem x, IStatusListControlItem y)
        {
            // Compare the Created on the Status interface
            StatusListControlItem item1 = x as StatusListControlItem;
            StatusListControlItem item2 = y as StatusListControlItem;

            if (item1 == null && item2 == null)
                return 0;
            else if (item1 == null)
                return 1;
            else if (item2 == null)
                return -1;
            else
                return item1.Tag.Created.CompareTo(item2.Tag.Created);
        }

        #endregion
    }
}
