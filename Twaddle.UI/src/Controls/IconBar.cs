using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Twaddle.Interface;

namespace Twaddle.UI.Controls
{
	/// <summary>
	/// The bar of icons along the bottom of a form. Items are laid out in tiles of the largest
	/// size any of them asks for, on the background image. When they do not fit one row the
	/// expander is drawn at the right of the first row; tapping it shows every row (the bar grows)
	/// or the first row only.
	/// </summary>
	public class IconBar : UserControl, IIconBar
	{
		private const int kPulseInterval = 100;

		private List<IIconBarItem> fItems = new List<IIconBarItem>();
		private List<Rectangle> fBounds = new List<Rectangle>();
		private List<IIconBarItem> fPulsing = new List<IIconBarItem>();
		private Timer fPulse = new Timer();

		private IIconBarItem fSelected;
		private IIconBarItem fHover;
		private int fPressed = -1;
		private bool fExpanded;
		private Size fItemSize = Size.Empty;
		private Rectangle fExpanderBounds = Rectangle.Empty;

		private Image fBackground;
		private Image fExpander;

		public IconBar()
		{
			fPulse.Interval = kPulseInterval;
			fPulse.Tick += new EventHandler(fPulse_Tick);
		}

		#region Properties

		/// <summary>
		/// The bar owns this image and the expander image, and disposes them.
		/// </summary>
		public Image Background
		{
			get { return fBackground; }
			set
			{
				fBackground = value;
				Invalidate();
			}
		}

		public Image ExpanderImage
		{
			get { return fExpander; }
			set
			{
				fExpander = value;
				ReflowItems();
			}
		}

		public bool IsExpanded
		{
			get { return fExpanded; }
			set
			{
				fExpanded = value;
				ReflowItems();
			}
		}

		#endregion

		#region IIconBar Members

		public event IIconBarHandler.SelectedItemChangedHandler SelectedItemChanged;
		public event IIconBarHandler.ItemHoveredHandler ItemHovered;

		public void DrawItems()
		{
			Invalidate();
		}

		/// <summary>
		/// Fixes the tile size; until this is called the tiles take the largest required size.
		/// </summary>
		public void ResizeItem(int width, int height)
		{
			fItemSize = new Size(width, height);
			ReflowItems();
		}

		public void ReflowItems()
		{
			Arrange();
			Invalidate();
		}

		/// <summary>
		/// With nothing chosen yet, the first item counts as selected. Setting it raises no event.
		/// </summary>
		public IIconBarItem SelectedItem
		{
			get
			{
				if (fSelected == null && fItems.Count > 0)
				{
					return fItems[0];
				}
				return fSelected;
			}
			set
			{
				fSelected = value;
				Invalidate();
			}
		}

		/// <summary>
		/// While any item is registered, every registered item is pulsed and the bar redrawn each
		/// 100 ms.
		/// </summary>
		public void RequirePeriodicRedraw(IIconBarItem item)
		{
			if (!fPulsing.Contains(item))
			{
				fPulsing.Add(item);
			}
			fPulse.Enabled = true;
		}

		public void DisposePeriodicRedraw(IIconBarItem item)
		{
			fPulsing.Remove(item);
			fPulse.Enabled = fPulsing.Count > 0;
		}

		#endregion

		#region IContainerControl<IIconBarItem> Members

		public void AddItem(IIconBarItem item)
		{
			AddItem(item, fItems.Count);
		}

		/// <summary>
		/// Inserts before the item now at index, e.g. index 0 puts the item first.
		/// </summary>
		public void AddItem(IIconBarItem item, int index)
		{
			fItems.Insert(index, item);
			item.Init(this);
			ReflowItems();
		}

		public void AddItems(IIconBarItem[] items)
		{
			foreach (IIconBarItem item in items)
			{
				AddItem(item);
			}
		}

		public int CountItems()
		{
			return fItems.Count;
		}

		public IIconBarItem ItemAt(int index)
		{
			return fItems[index];
		}

		public bool RemoveItemAt(int index)
		{
			if (index < 0 || index >= fItems.Count)
			{
				return false;
			}

			IIconBarItem item = fItems[index];
			fItems.RemoveAt(index);
			fPulsing.Remove(item);
			if (item == fSelected)
			{
				fSelected = null;
			}
			ReflowItems();
			return true;
		}

		public bool Contains(Predicate<IIconBarItem> match)
		{
			return fItems.Exists(match);
		}

		#endregion

		#region Overrides

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// OnPaint covers the whole bar.
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Arrange();

			// The background image may be transparent, so the bar is cleared under it. The image is
			// stretched across the bar and repeated for each row of its height.
			Graphics gfx = e.Graphics;
			gfx.Clear(BackColor);
			for (int y = 0; fBackground != null && y < ClientSize.Height; y += fBackground.Height)
			{
				gfx.DrawImage(fBackground, new Rectangle(0, y, ClientSize.Width, fBackground.Height), new Rectangle(0, 0, fBackground.Width, fBackground.Height), GraphicsUnit.Pixel);
			}

			IIconBarItem selected = SelectedItem;
			for (int i = 0; i < fBounds.Count; i++)
			{
				if (!fBounds[i].IsEmpty)
				{
					IIconBarItemDrawFlags flags = (i % 2 == 1) ? IIconBarItemDrawFlags.Odd : IIconBarItemDrawFlags.None;
					if (fItems[i] == selected)
					{
						flags |= IIconBarItemDrawFlags.Selected;
					}
					fItems[i].Draw(this, null, gfx, fBounds[i], flags);
				}
			}

			if (fExpander != null && !fExpanderBounds.IsEmpty)
			{
				gfx.DrawImage(fExpander,
					fExpanderBounds.Left + (fExpanderBounds.Width - fExpander.Width) / 2,
					fExpanderBounds.Top + (fExpanderBounds.Height - fExpander.Height) / 2);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ReflowItems();
		}

		/// <summary>
		/// Touching an item reports it as hovered; it is selected when the stylus is lifted over
		/// it.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			fPressed = HitTest(e.X, e.Y);
			Hover(fPressed);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (e.Button != MouseButtons.None)
			{
				Hover(HitTest(e.X, e.Y));
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			int index = HitTest(e.X, e.Y);
			fHover = null;
			// The handlers may open a modal form, which must not start with the bar holding the
			// mouse.
			Capture = false;

			if (index != fPressed)
			{
				return;
			}

			if (index == fItems.Count)
			{
				IsExpanded = !fExpanded;
			}
			else if (index >= 0 && fItems[index] != SelectedItem)
			{
				SelectedItem = fItems[index];
				if (SelectedItemChanged != null)
				{
					SelectedItemChanged(this, fItems[index]);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				fPulse.Dispose();
				if (fBackground != null)
				{
					fBackground.Dispose();
				}
				if (fExpander != null)
				{
					fExpander.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Private

		/// <summary>
		/// Works out the tiles and the bar's height. Every tile has the size of the largest item,
		/// the bar's height is the number of rows shown, and an item not shown gets an empty tile
		/// (not drawn, not hit). It runs on each paint too, as the items' sizes follow the main
		/// form's scale.
		/// </summary>
		private void Arrange()
		{
			fBounds.Clear();
			fExpanderBounds = Rectangle.Empty;
			if (fItems.Count == 0)
			{
				return;
			}

			Size tile = fItemSize;
			if (tile.IsEmpty)
			{
				using (Graphics gfx = CreateGraphics())
				{
					foreach (IIconBarItem item in fItems)
					{
						Size required = item.RequiredSize(this, gfx, ClientRectangle);
						tile = new Size(Math.Max(tile.Width, required.Width), Math.Max(tile.Height, required.Height));
					}
				}
			}
			tile = new Size(Math.Max(tile.Width, 1), Math.Max(tile.Height, 1));

			// For example, 8 tiles 38 wide on a 240 wide bar with a 20 wide expander: 5 a row, so
			// 5 shown collapsed and 2 rows expanded.
			int columns = Math.Max(ClientSize.Width / tile.Width, 1);
			int shown = fItems.Count;
			if (fItems.Count > columns)
			{
				int expanderWidth = (fExpander != null) ? fExpander.Width : tile.Width;
				columns = Math.Max((ClientSize.Width - expanderWidth) / tile.Width, 1);
				fExpanderBounds = new Rectangle(columns * tile.Width, 0, ClientSize.Width - columns * tile.Width, tile.Height);
				if (!fExpanded)
				{
					shown = columns;
				}
			}

			for (int i = 0; i < fItems.Count; i++)
			{
				if (i < shown)
				{
					fBounds.Add(new Rectangle((i % columns) * tile.Width, (i / columns) * tile.Height, tile.Width, tile.Height));
				}
				else
				{
					fBounds.Add(Rectangle.Empty);
				}
			}

			// Changing the height resizes the bar, which arranges and paints it again.
			int height = ((shown + columns - 1) / columns) * tile.Height;
			if (Height != height)
			{
				Height = height;
			}
		}

		/// <summary>
		/// The index of the item at the point, the item count for the expander, or -1.
		/// </summary>
		private int HitTest(int x, int y)
		{
			if (fExpanderBounds.Contains(x, y))
			{
				return fItems.Count;
			}
			return fBounds.FindIndex(delegate(Rectangle bounds) { return bounds.Contains(x, y); });
		}

		private void Hover(int index)
		{
			IIconBarItem item = (index >= 0 && index < fItems.Count) ? fItems[index] : null;
			if (item != null && item != fHover && ItemHovered != null)
			{
				ItemHovered(this, item);
			}
			fHover = item;
		}

		private void fPulse_Tick(object sender, EventArgs e)
		{
			foreach (IIconBarItem item in fPulsing)
			{
				item.Pulse();
			}
			Invalidate();
		}

		#endregion
	}
}
