/*
 * Builds a vertical colour ramp one pixel wide and height rows tall, running from top towards
 * bottom, and wraps it in a TextureBrush.
 */
using System.Drawing;

namespace Twaddle.UI.Utilities
{
	public static class LinearGradientBrush
	{
		public static TextureBrush HorizontalGradientBrush(Color top, Color bottom, int height)
		{
			// Rows per one step of each channel. With top R 0, bottom R 100 and height 50 this is
			// 0.5, so row 10 gets R 20. Equal channels divide by zero, giving infinity, and the
			// channel then stays constant.
			double rowsPerRed = height / (bottom.R - (double)top.R);
			double rowsPerGreen = height / (bottom.G - (double)top.G);
			double rowsPerBlue = height / (bottom.B - (double)top.B);

			Bitmap bBackground = new Bitmap(1, height);
			
			for(int i = 0; i < height; i++)
			{
				int r = top.R + (int)(i/rowsPerRed);
				int g = top.G + (int)(i/rowsPerGreen);
				int b = top.B + (int)(i/rowsPerBlue);

				bBackground.SetPixel(0, i, System.Drawing.Color.FromArgb(r, g, b));
			}

			// The brush keeps its own copy of the image, so the bitmap is released here.
			TextureBrush brush = new TextureBrush(bBackground);
			bBackground.Dispose();
			return brush;
		}
	}
}
