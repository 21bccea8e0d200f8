using System.Collections.Generic;
using System.Drawing;

using Twaddle.Interface;

namespace Twaddle.Common.UI
{
	/// <summary>
	/// IStatusListControl renders a list of tweets, provides an API to it's contents,
	/// does not handle two way communication.
	/// </summary>
	public interface IStatusListControl : IContainerControl<IStatusListControlItem>
	{
		/// <summary>
		/// Raised when the selection changes. The item passed with it may be null, since
		/// SelectedItem may be null.
		/// </summary>
		event IStatusListControlHandler.SelectedItemChangedHandler SelectedItemChanged;
		event IStatusListControlHandler.ItemDoubleClickedHandler ItemDoubleClicked;
		/// <summary>
		/// Flick events are raised in pairs, one when a flick starts and one when it finishes.
		/// </summary>
		event IStatusListControlHandler.FlickStartedHandler FlickStarted;
		event IStatusListControlHandler.FlickFinishedHandler FlickFinished;
		/// <summary>
		/// SortItems allows for custom sorting functions between lists
		/// </summary>
		/// <param name="sorter">Sorter implementation</param>
		/// <param name="reverse">If the sorter should be reversed</param>
		void SortItems (IComparer<IStatusListControlItem> sorter, bool reverse);
		/// <summary>
		/// This method must be called anytime contents of any item may change
		/// external to the IStatusListControl because it will force a redraw
		/// immediately from the point of change, ensuring that the item is visible,
		/// changing nothing else.
		/// </summary>
		void DrawItems ();
		/// <summary>
		/// Redraw all items within the list, with anything that's been marked
		/// as dirty taking precidence by being redrawn first and cleaned.
		/// </summary>
		void ReflowItems ();
		/// <summary>
		/// Forces the entire layout to be reflowed, even those that are not dirty.
		/// </summary>
		void ForceReflowItems ();
		/// <summary>
		/// Selected Item - maybe null
		/// </summary>
		IStatusListControlItem SelectedItem { get; set; }
		/// <summary>
		/// Select and scroll to the requested item, and if the item doesn't exist
		/// currently within the status list control, it issues a warning and does nothing
		/// about it.
		/// </summary>
		/// <param name="item"></param>
		void ScrollToItem (IStatusListControlItem item);
		/// <summary>
		/// How tall does this control desire to be? VirtualHeight of ScrollableControl
		/// is a compromise and not necessary the normal required height of the IStatusListControl
		/// </summary>
		/// <returns>Height</returns>
		int RequiredHeight ();
		/// <summary>
		/// Selection logic
		/// </summary>
		bool HighlightSelection { get; set; }
		/// <summary>
		/// Menu Creator
		/// </summary>
		IStatusListControlMenuCreator MenuCreator { get; set; }
		/// <summary>
		/// If the background resizes this will be called - allows displayed items to move
		/// to top of the list at the correct time and perform aligned layout
		/// </summary>
		IStatusListControlHandler.BackgroundResizeHandler BackgroundResizeHandler { get; set; }
		/// <summary>
		/// 0 for do not scroll, 1 for all we know, greater than 1 to modify
		/// </summary>
		float ScrollSpeedModifier { get; set; }
	}

	/// <summary>
	/// A Status List Item is a displable field in the Status List Control
	/// These fields contain temporary and restorable layout information.
	/// Want to store the layout so it doesn't have to be reconstructed
	/// 
	/// While temporarily forbidding caches of status updates items (via
	/// an interface to define that attribute) the user may lowever this
	/// restriction and store this information (in an IsDirty attribute
	/// for exmaple). The layout store pointer is provided such that layout
	/// does not need to be reperformed.
	/// </summary>
	public interface IStatusListControlItem
	{
		/// <summary>
		/// Draws the item into bounds. even lets alternate rows be styled differently. layout holds
		/// the result of an earlier PerformLayout, so the work is not repeated.
		/// </summary>
		void Draw (IStatusListControl parent, Graphics graphics, Rectangle bounds, bool even, bool selected, IStatusListControlLayoutStore layout);
		/// <summary>
		/// Lays the item out for the given total width and returns the height it needs. The result
		/// is stored in layout so that Draw can reuse it.
		/// </summary>
		int PerformLayout (IStatusListControl parent, Graphics gfx, int totalWidth, IStatusListControlLayoutStore layout);
		/// <summary>
		/// Returns the store that holds this item's layout, which PerformLayout and Draw read and
		/// write.
		/// </summary>
		IStatusListControlLayoutStore LayoutStore ();
	}

	/// <summary>
	/// Builds the context menu for the selected item.
	/// </summary>
	public interface IStatusListControlMenuCreator
	{
		/// <summary>
		/// Create a new menu based upon the selected item
		/// </summary>
		/// <param name="item">Item</param>
		/// <returns>Menu</returns>
		ICollection<System.Windows.Forms.MenuItem> Generate (IStatusListControl parent, IStatusListControlItem item);
	}

	/// <summary>
	/// Static holder for the delegate types that the status list control's events and properties
	/// use.
	/// </summary>
	public static class IStatusListControlHandler
	{
		public delegate void SelectedItemChangedHandler (IStatusListControl sender, IStatusListControlItem selection);
		public delegate void ItemDoubleClickedHandler (IStatusListControl sender, IStatusListControlItem item);
		/// <summary>
		/// Receives the new size of the background.
		/// </summary>
		public delegate void BackgroundResizeHandler (IStatusListControl sender, Size size);
		public delegate void FlickStartedHandler (IStatusListControl sender);
		public delegate void FlickFinishedHandler (IStatusListControl sender);
	}
}
