/*
 * Breaks text into positioned lines that fit within maxWidth, measuring with GDI on a device
 * context taken from the Graphics object. Tabs and line breaks become spaces first; each pass then
 * measures how much of the rest fits from the current x and breaks at the last space in that span.
 * A word too long for the line is cut and followed by "..."; only the first line starts at
 * firstLineStart, and bottom returns the y just below the last line.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Twaddle.Common.UI.Utilities
{
    public static class LineSplit
    {
        public static ICollection<TextLine> Split(
            Graphics gfx,
            System.Drawing.Font font,
            string text,
            int maxWidth,
            out int bottom)
        {
            // Starts at the origin with no padding, so every line begins at x 0.
            return LineSplit.Split(gfx, font, text, new Point(0, 0), 0, maxWidth, out bottom);
        }

        public static ICollection<TextLine> Split(
            Graphics gfx,
            System.Drawing.Font font,
            string text,
            Point firstLineStart,
            int xPadding,
            int maxWidth,
            out int bottom)
        {
            ICollection<TextLine> result = new List<TextLine>();
            using (HDC hdc = new HDC(gfx))
            {
                using (GDI gdi = GDI.FromHdc(hdc.Handle))
                {
                    {
                        gdi.Font = font.ToHfont();

                        // Replace tabs with blanks
                        text = text.Replace('\t', ' ');
                        text = text.Replace('\n', ' ');
                        text = text.Replace('\r', ' ');

                        string moreText = "...";

                        // Calculate the width of the dots
                        int dotsWidth = gdi.GetTextExtent(moreText).Width;

                        int startX = firstLineStart.X;
                        int top = firstLineStart.Y;
                        while (text.Length > 0)
                        {
                            // Remove leading spaces
                            if (text[0] == ' ')
                            {
                                // Only one space is removed per pass; a break leaves its space at
                                // the front of the rest, which this strips.
                                text = text.Remove(0, 1);
                            }

                            // Determine the lines
                            int[] fitValues;
                            int fitChars;
                            // fitChars is how many characters fit between startX and maxWidth, and
                            // fitValues holds the running pixel width after each of them.
                            Size lineSize = gdi.GetTextExtent(text, maxWidth - startX, out fitValues, out fitChars);

                            // Do we have leftover text
                            if (fitChars == text.Length)
                            {
                                // We've fitted in all
                                result.Add(new TextLine(new Point(startX, top), text));
                                text = string.Empty;
                            }
                            else
                            {
                                // Try to find a space
                                int splitPos = text.LastIndexOf(' ', fitChars, fitChars);
                                // The backward search starts at index fitChars, so a space just
                                // after the last fitting character is found; e.g. fitChars 10 with
                                // a space at index 10 breaks after ten characters.
                                if (splitPos != -1)
                                {
                                    result.Add(new TextLine(new Point(startX, top), text.Substring(0, splitPos)));
                                    text = text.Remove(0, splitPos);
                                }
                                else
                                {
                                    // margin leaves room for the dots, e.g. maxWidth 200, startX
                                    // 20 and dotsWidth 12 give 168.
                                    int margin = maxWidth - startX - dotsWidth;

                                    int dotsStart = 0;
                                    int idx = fitChars;
                                    // Walks back to the longest prefix no wider than margin and
                                    // puts the dots right after it.
                                    for (; idx > 0; idx--)
                                    {
                                        if (fitValues[idx - 1] <= margin)
                                        {
                                            dotsStart = startX + fitValues[idx - 1];
                                            break;
                                        }
                                    }

                                    result.Add(new TextLine(new Point(startX, top), text.Substring(0, idx)));
                                    result.Add(new TextLine(new Point(dotsStart, top), moreText));
                                    // If idx is 0 here, nothing is removed and the same text is
                                    // measured again on the next line; on a line that already
                                    // starts at xPadding every later line is as narrow, so the
                                    // dots end the text.
                                    text = (idx == 0 && startX == xPadding) ? string.Empty : text.Remove(0, idx);
                                }
                            }

                            // Later lines start at xPadding, and top moves down by the measured
                            // height.
                            startX = xPadding;
                            top += lineSize.Height;
                        }

                        // Empty text adds no lines and leaves bottom at firstLineStart.Y.
                        bottom = top;
                    }
                }
            }

            return result;
        }
    }
}
