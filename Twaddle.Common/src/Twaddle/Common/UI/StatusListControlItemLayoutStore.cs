/*
 * Holds the precomputed text placement for one status list item. Each TextLine pairs a top-left
 * point with the string drawn there. The layout store keeps an optional username line and date
 * line apart from an ordered collection of other lines, and its collection members all pass
 * straight through to that inner list. ListItemIndex pairs a list item with an integer index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Twaddle.Common.UI
{
    /// <summary>
    /// A TextLine cannot change after construction, so moving or retyping a line means replacing it
    /// with a new instance.
    /// </summary>
    public sealed class TextLine
    {
        private Point fTopLeft;
        private string fText;

        public TextLine(Point point, string text)
        {
            fTopLeft = point;
            fText = text;
        }

        public Point TopLeft
        {
            get { return fTopLeft; }
        }

        public string Text
        {
            get { return fText; }
        }
    }

    public class ListItemIndex
    {
        private StatusListControlItem fItem;
        private int fIndex;

        public ListItemIndex(StatusListControlItem item, int index)
        {
            fItem = item;
            fIndex = index;
        }

        public StatusListControlItem Item
        {
            get { return fItem; }
        }

        public int Index
        {
            get { return fIndex; }
        }
    }

    public class StatusListControlItemLayoutStore : IStatusListControlLayoutStore, ICollection<TextLine>, IEnumerable<TextLine>, IEnumerable
    {
        /// <summary>
        /// The username and date lines live outside fLine, so Count, Contains, Remove, Clear and
        /// enumeration never see them; both stay null until set.
        /// </summary>
        private TextLine fUsernameLine;
        private TextLine fDateLine;
        /// <summary>
        /// Lines are kept in the order Add was called, and duplicates are allowed.
        /// </summary>
        private List<TextLine> fLine = new List<TextLine>();

        public StatusListControlItemLayoutStore()
        {
        }

        public TextLine UsernameLine
        {
            get { return fUsernameLine; }
            set { fUsernameLine = value; }
        }

        public TextLine DateLine
        {
            get { return fDateLine; }
            set { fDateLine = value; }
        }

        #region ICollection<TextLine> Members

        public void Add(TextLine item)
        {
            fLine.Add(item);
        }

        public void Clear()
        {
            fLine.Clear();
        }

        /// <summary>
        /// TextLine does not override Equals, so Contains and Remove match by reference; a separate
        /// TextLine with the same point and text is not found.
        /// </summary>
        public bool Contains(TextLine item)
        {
            return fLine.Contains(item);
        }

        public void CopyTo(TextLine[] array, int arrayIndex)
        {
            fLine.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return fLine.Count; }
        }

        /// <summary>
        /// Always false, because Add, Remove and Clear all modify the inner list.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(TextLine item)
        {
            return fLine.Remove(item);
        }

        #endregion

        #region IEnumerable<TextLine> Members

        public IEnumerator<TextLine> GetEnumerator()
        {
            return fLine.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return fLine.GetEnumerator();
        }

        #endregion
    }
}
