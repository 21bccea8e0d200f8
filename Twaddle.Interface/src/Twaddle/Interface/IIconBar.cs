using System;
using Twaddle.Interface;

namespace Twaddle.Interface
{
    /// <summary>
    /// Handles custom delegate types for IIconBar.
    /// </summary>
    public static class IIconBarHandler
    {
        public delegate void SelectedItemChangedHandler(IIconBar sender, IIconBarItem selection);
        public delegate void ItemHoveredHandler(IIconBar sender, IIconBarItem hover);
    }

    /// <summary>
    /// Represents the icon bar across the bottom of the screen.
    /// </summary>
    public interface IIconBar : IDisposable, IContainerControl<IIconBarItem>
    {
        /// <summary>
        /// Raised with the bar as sender and the newly chosen item.
        /// </summary>
        event IIconBarHandler.SelectedItemChangedHandler SelectedItemChanged;
        event IIconBarHandler.ItemHoveredHandler ItemHovered;

        void DrawItems();
        void ResizeItem(int width, int height);
        void ReflowItems();

        IIconBarItem SelectedItem { get; set; }

        /// <summary>
        /// Registers an item for periodic redraw; DisposePeriodicRedraw undoes this for the same
        /// item.
        /// </summary>
        void RequirePeriodicRedraw(IIconBarItem item);
        void DisposePeriodicRedraw(IIconBarItem item);
    }
}
