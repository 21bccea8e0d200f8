/*
 * Renders a StatusListBox into an off-screen bitmap to check its layout and painting. Render fills
 * a 240 by 400 list with three items that share the same icon source. It paints the list onto a
 * white bitmap through the exposed OnPaint and counts the pixels darker than half brightness.
 * Comparing an empty status with a long one leaves only the pixels that the status text adds. The
 * second test only checks that laying out a very narrow list finishes.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using OpenNETCF.Drawing.Imaging;
using Twaddle.Common.UI;
using Twaddle.Interface;
using Xunit;

namespace Twaddle.Tests.Common
{
	public class StatusListBoxTests
	{
		/// <summary>
		/// OnPaint is protected, so this subclass lets the test paint into any Graphics.
		/// </summary>
		private class PaintableList : StatusListBox
		{
			public void PaintInto(Graphics gfx)
			{
				this.OnPaint(new PaintEventArgs(gfx, this.ClientRectangle));
			}
		}

		/// <summary>
		/// Serves both as icon repository and scale info: every avatar is a new blank 48 by 48
		/// bitmap, attribute icons are null and the scale is 1 on both axes.
		/// </summary>
		private class Icons : IIconRepository, IGuiScaleInfo
		{
			public Image GetIcon(long key) { return new Bitmap(48, 48); }
			public IImage GetAttributeIcon(string key) { return null; }
			public bool CallerMustDisposeIcon { get { return true; } }
			public event GuiScaleInfoHandler.ScaleChangedHandler ScaleChanged { add { } remove { } }
			public float ScaleX { get { return 1; } }
			public float ScaleY { get { return 1; } }
		}

		/// <summary>
		/// Brightness runs from 0 to 1, so a pixel counts as dark when it is nearer black than
		/// white.
		/// </summary>
		private static int DarkPixels(Bitmap bitmap)
		{
			int dark = 0;
			for (int y = 0; y < bitmap.Height; ++y)
			{
				for (int x = 0; x < bitmap.Width; ++x)
				{
					if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f)
					{
						++dark;
					}
				}
			}
			return dark;
		}

		private static int Render(string text)
		{
			using (PaintableList list = new PaintableList())
			{
				list.BackColor = Color.White;
				list.Size = new Size(240, 400);
				Icons icons = new Icons();
				for (int n = 0; n < 3; ++n)
				{
					list.AddItem(new StatusListControlItem(list, icons, icons, n, "user" + n, text, DateTime.Now));
				}
				list.ReflowItems();
				Assert.Equal(3, list.CountItems());

				using (Bitmap bitmap = new Bitmap(240, 400))
				{
					using (Graphics gfx = Graphics.FromImage(bitmap))
					{
						gfx.Clear(Color.White);
						list.PaintInto(gfx);
					}
					return DarkPixels(bitmap);
				}
			}
		}

		[Fact]
		public void ThreeItemsAreLaidOutAndTheirTextDrawn()
		{
			int withoutText = Render("");
			int withText = Render("status text long enough to wrap across the width of the list, twice over");
			// The user names and avatars are the same in both renders, so more than 300 extra dark
			// pixels can only come from the wrapped status text.
			Assert.True(withText > withoutText + 300, withoutText + " -> " + withText);
		}

		/// <summary>
		/// A list too narrow for one character and the dots beside the avatar: a word that cannot
		/// be cut ends in the dots, for a status and for a tweet waiting to be posted.
		/// </summary>
		[Fact]
		public void ItemsAreLaidOutInAListTooNarrowForOneCharacter()
		{
			using (PaintableList list = new PaintableList())
			{
				list.Size = new Size(70, 400);
				Icons icons = new Icons();
				list.AddItem(new StatusListControlItem(list, icons, icons, 0, "user", "status", DateTime.Now));
				list.AddItem(new PendingStatusListControlItem(list, icons, icons, 1, "user", "pending", DateTime.Now));
				// Layout runs on its own thread with a ten-second limit, so a layout that never
				// ends fails the test instead of hanging the run.
				Thread layout = new Thread(list.ReflowItems);
				layout.Start();
				bool done = layout.Join(10000);
				if (!done)
				{
					layout.Abort();
				}
				Assert.True(done, "layout did not finish");
			}
		}
	}
}
