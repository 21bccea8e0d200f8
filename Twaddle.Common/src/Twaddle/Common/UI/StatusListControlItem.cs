/*
 * Lays out and paints one status entry in a list: the avatar with its frame and overlay icons, the
 * username, a relative timestamp and the wrapped status text. PerformLayout must run first. It
 * clears the layout store and fills it with item-relative text positions and the date format
 * string, then returns the item's height. Draw then reads that store and offsets each position by
 * the bounds origin. Fonts and the avatar image come from repositories, and OptionalDisposable
 * disposes them only when the repository flags say the caller owns them. Depth indents the avatar
 * by kDepthPadding pixels per level.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Twaddle.Common.Twitter.Types;
using Twaddle.Common.Twitter;
using Twaddle.Common.UI.Utilities;
using Twaddle.Common.Utilities;

using OpenNETCF.Drawing.Imaging;

using Twaddle.Interface;

namespace Twaddle.Common.UI
{
    public class StatusListControlItem : IStatusListControlItem, ITaggedControl<StatusListControlItemInfo>
    {
        private const int kImagePadding = 4; // space between user icon and status text edge
        private const int kEdgePadding = 3; // space between status list item and the control border

        /// <summary>
        /// Inset of each overlay icon from the avatar's edges.
        /// </summary>
        private const int kImageAttributeEdgePadding = 2;
        /// <summary>
        /// Pen width of an overlay border, and the distance that border sits outside the overlay.
        /// </summary>
        private const int kImageAttributePadding = 1;
        /// <summary>
        /// Width of the avatar frame line; the image is drawn this far inside the frame's top-left
        /// corner.
        /// </summary>
        private const int kPenWidth = 1;

        /// <summary>
        /// Horizontal indent per depth level; for example, depth 2 shifts the avatar right by 12
        /// pixels.
        /// </summary>
        private const int kDepthPadding = 6;

        private IFontRepository fFontRepository;
        private IIconRepository fIconRepository;
        private IGuiScaleInfo fScaleInfo;

        /// <summary>
        /// Key passed to the icon repository's GetIcon to obtain the avatar image.
        /// </summary>
        private long fBitmapKey;

        // username
        private string fName;

        // status text
        private string fText;

        // date of tweet
        private DateTime fDate;

        /// <summary>
        /// Nesting level that indents the avatar; the shorter constructor sets it to 0.
        /// </summary>
        private int fDepth;

        /// <summary>
        /// Chains to the full constructor with a depth of 0.
        /// </summary>
        public StatusListControlItem(IFontRepository fontRepository,
                                     IIconRepository iconRepository,
                                     IGuiScaleInfo scaleInfo,
                                     long bitmapKey,
                                     string name,
                                     string text,
                                     DateTime date,
                                     params OverlayIconInfo[] overlayIcon) : this(fontRepository, iconRepository, scaleInfo, bitmapKey, name, text, date, 0, overlayIcon)
        {
        }

        /// <summary>
        /// Overlays painted on the avatar in list order. The field initializer runs before any
        /// constructor body, so AddRange always has a list to fill.
        /// </summary>
        private List<OverlayIconInfo> fOverlayIcon = new List<OverlayIconInfo>();

        public StatusListControlItem(IFontRepository fontRepository,
                                     IIconRepository iconRepository,
                                     IGuiScaleInfo scaleInfo,
                                     long bitmapKey,
                                     string name,
                                     string text,
                                     DateTime date,
                                     int depth,
                                     params OverlayIconInfo[] overlayIcon)
        {
            fFontRepository = fontRepository;
            fIconRepository = iconRepository;
            fScaleInfo = scaleInfo;
            fBitmapKey = bitmapKey;
            fName = name;
            fText = text;
            fDate = date;
            fDepth = depth;

            // A params call with no overlay arguments passes an empty array, which leaves the list
            // empty.
            fOverlayIcon.AddRange(overlayIcon);
        }

        /// <summary>
        /// Setting Text does not update the layout store, and Draw paints text lines only from that
        /// store, so PerformLayout must run again for the new text to appear.
        /// </summary>
        public string Text
        {
            get { return fText; }
            set { fText = value; }
        }

        public DateTime Date
        {
            get { return fDate; }
            set { fDate = value; }
        }

        /// <summary>
        /// Draw reads Depth directly to place the avatar, but text positions come from the layout
        /// store, so a change needs another PerformLayout to keep the text clear of the avatar.
        /// </summary>
        public int Depth
        {
            get
            {
                return fDepth;
            }
            set
            {
                fDepth = value;
            }
        }

        /// <summary>
        /// Fills format with the elapsed time since the given time: {0} is the amount, {1} the unit
        /// and {2} the plural suffix. Each unit is used only while the elapsed time is below the
        /// next threshold, and the amount is truncated. For example, 90 minutes ago fails the
        /// minutes test (90 ≥ 60) and gives TotalHours 1.5, which becomes "1 hr" with no suffix.
        /// </summary>
        private static string TimeStampText(string format, DateTime time)
        {
            TimeSpan diff = DateTime.Now.Subtract(time);
            int diffAmount = 0;
            string diffType = string.Empty;
            string suffix = string.Empty;


            // Anything under a minute, including a time in the future (a negative difference),
            // shows at least 5; for example, 2 seconds ago becomes "5 secs".
            if (diff.TotalSeconds < 60.0)
            {
                diffAmount = (int)Math.Max(5.0, diff.TotalSeconds);
                diffType = "sec";
            }
            else
            {
                if (diff.TotalMinutes < 60.0)
                {
                    diffAmount = (int)diff.TotalMinutes;
                    diffType = "min";
                }
                else
                {
                    if (diff.TotalHours < 24.0)
                    {
                        diffAmount = (int)diff.TotalHours;
                        diffType = "hr";
                    }
                    else
                    {
                        if (diff.TotalDays < 7.0)
                        {
                            diffAmount = (int)diff.TotalDays;
                            diffType = "day";
                        }
                        else
                        {
                            // A week or more collapses to the single amount 1, so no plural suffix
                            // is added.
                            diffAmount = 1;
                            diffType = "eon";
                        }
                    }
                }
            }

            // The suffix is empty only when the amount is exactly 1; 0 minutes or 0 hours cannot
            // occur here, because the earlier thresholds catch those cases.
            return string.Format(format, diffAmount, diffType, diffAmount == 1 ? "" : "s");
        }

        #region IStatusListControlItem Members

        /// Draws this instance of StatusListControlItem into the specified 
        /// graphics context
        public void Draw(IStatusListControl parent, Graphics gfx, Rectangle bounds, bool even, bool selected, IStatusListControlLayoutStore layout)
        {
            // Only the store type that PerformLayout fills holds the username, date and text
            // positions this method reads.
            if (layout as StatusListControlItemLayoutStore == null)
            {
                throw new ArgumentException("Expected argument of type StatusListControlItemLayoutStore", "layout");
            }

            StatusListControlItemLayoutStore store = layout as StatusListControlItemLayoutStore;

            float scaleX = fScaleInfo.ScaleX;
            float scaleY = fScaleInfo.ScaleY;

            // These flags tell whether the fonts and icon handed out belong to this caller, so the
            // using blocks below dispose them only when they do.
            bool disposeFonts = fFontRepository.CallerMustDisposeFonts;
            bool disposeIcon = fIconRepository.CallerMustDisposeIcon;

            using (OptionalDisposable<Image> icon = new OptionalDisposable<Image>(fIconRepository.GetIcon(fBitmapKey), disposeIcon))
            using (OptionalDisposable<Font> usernameFont = new OptionalDisposable<Font>(fFontRepository.UsernameFont, disposeFonts))
            using (OptionalDisposable<Font> dateFont = new OptionalDisposable<Font>(fFontRepository.DateFont, disposeFonts))
            using (Brush foreText = new SolidBrush(Color.Black))
            {

                // Even rows get the lighter grey and odd rows the darker one; a selected row is
                // green whatever its parity, because that check runs last.
                Color backColour = Color.FromArgb(242, 242, 242);
                if (!even)
                {
                    backColour = Color.FromArgb(230, 230, 230);
                }
                if (selected)
                {
                    backColour = Color.FromArgb(230, 255, 230);
                }

                using (Brush backBrush = new SolidBrush(backColour))
                {
                    gfx.FillRectangle(backBrush, bounds);
                }

                // Display avatar
                Rectangle imageBounds = new Rectangle(
                    bounds.Left + kEdgePadding + kPenWidth + (fDepth*kDepthPadding),
                    bounds.Top + kEdgePadding + kPenWidth,
                    (int)Math.Round(icon.Target.Width * scaleX),
                    (int)Math.Round(icon.Target.Height * scaleY)
                );

                // The whole source bitmap is scaled into imageBounds; for example, a 48-pixel-wide
                // icon with ScaleX 2 is painted 96 pixels wide.
                gfx.DrawImage(icon, imageBounds, new Rectangle(0, 0, icon.Target.Width, icon.Target.Height), GraphicsUnit.Pixel);

                // The frame starts kPenWidth above and to the left of the image and is kPenWidth
                // larger, so its outline encloses the scaled avatar.
                gfx.DrawRectangle(new Pen(Color.Black), bounds.Left + kEdgePadding + (fDepth*kDepthPadding), bounds.Top + kEdgePadding, 
                                  kPenWidth + (int)Math.Round(icon.Target.Width * scaleX),
                                  kPenWidth + (int)Math.Round(icon.Target.Height * scaleY));

                // Text is drawn with native GDI on the graphics' device context; each stored
                // position is relative to the item, so the bounds origin is added to it.
                using (HDC hdc = new HDC(gfx))
                {
                    using (GDI native = GDI.FromHdc(hdc.Handle))
                    {
                        native.TextColor = Color.Black;

                        // Display username
                        native.Font = new FontGDI(usernameFont.Target.ToHfont());
                        native.ExtTextOut(bounds.Left + store.UsernameLine.TopLeft.X, bounds.Top + store.UsernameLine.TopLeft.Y, store.UsernameLine.Text);

                        // Display date
                        native.Font = new FontGDI(dateFont.Target.ToHfont());
                        // DateLine.Text holds a format string rather than final text, so the
                        // relative time is computed at each paint and stays current without a new
                        // layout.
                        native.ExtTextOut(bounds.Left + store.DateLine.TopLeft.X, bounds.Top + store.DateLine.TopLeft.Y, TimeStampText(store.DateLine.Text, fDate));

                        // Display status text
                        using (OptionalDisposable<Font> normalFont = new OptionalDisposable<Font>(fFontRepository.NormalFont, disposeFonts))
                        {
                            native.Font = new FontGDI(normalFont.Target.ToHfont());

                            // Enumerating the store yields only the wrapped status-text lines; the
                            // username and date lines are held in separate properties.
                            foreach (TextLine line in store)
                            {
                                native.ExtTextOut(bounds.Left + line.TopLeft.X, bounds.Top + line.TopLeft.Y, line.Text);
                            }
                        }
                    }

                    // Display image attributes
                    int x = bounds.Left + kEdgePadding + kPenWidth + (fDepth * kDepthPadding);
                    // Recomputes the same avatar rectangle used for imageBounds, so the overlays
                    // line up with the painted image.
                    int y = bounds.Top + kEdgePadding + kPenWidth;
                    int w = (int)Math.Round(icon.Target.Width * scaleX);
                    int h = (int)Math.Round(icon.Target.Height * scaleY);

                    // This Graphics shares the device context with the native icon drawing below,
                    // so the white fills and borders land on the same surface beneath each
                    // overlay.
                    using (Graphics hdcGfx = Graphics.FromHdc(hdc.Handle))
                    foreach (OverlayIconInfo opt in fOverlayIcon)
                    {
                        // A null result means there is no attribute icon for this key, and that
                        // overlay is skipped.
                        IImage iconAttr = fIconRepository.GetAttributeIcon(opt.Key);

                        if (iconAttr != null)
                        {
                            ImageInfo iconAttrInfo;
                            iconAttr.GetImageInfo(out iconAttrInfo);

                            // Overlays default to a third of the avatar size; for example, a 48×48
                            // avatar gives 16×16 overlays.
                            iconAttrInfo.Width = (uint)Math.Round(w / 3.0);
                            iconAttrInfo.Height = (uint)Math.Round(h / 3.0);

                            RECT attrBounds = null;
                            switch (opt.Location)
                            {
                                case OverlayIconInfo.IconLocation.TopLeft:
                                    // Top-left corner, inset by kImageAttributeEdgePadding on both
                                    // axes.
                                    attrBounds = new RECT(x + kImageAttributeEdgePadding, y + kImageAttributeEdgePadding, x + kImageAttributeEdgePadding + (int)iconAttrInfo.Width, y + kImageAttributeEdgePadding + (int)iconAttrInfo.Height);
                                    break;

                                case OverlayIconInfo.IconLocation.TopRight:
                                    attrBounds = new RECT(x + w - kImageAttributeEdgePadding - (int)iconAttrInfo.Width, y + kImageAttributeEdgePadding, x + w - kImageAttributeEdgePadding, y + kImageAttributeEdgePadding + (int)iconAttrInfo.Height);
                                    break;

                                case OverlayIconInfo.IconLocation.BottomLeft:
                                    attrBounds = new RECT(x + kImageAttributeEdgePadding, y + h - kImageAttributeEdgePadding - (int)iconAttrInfo.Height, x + kImageAttributeEdgePadding + (int)iconAttrInfo.Width, y + h - kImageAttributeEdgePadding);
                                    break;

                                // The corner is placed where a third-size overlay would start, but
                                // the overlay is sized at half the avatar, so it spills past the
                                // avatar. With w = 48, left = x + 48 − 2 − 16 = x + 30 and width
                                // 24, so the right edge is at x + 54. PerformLayout reserves space
                                // for this overhang.
                                case OverlayIconInfo.IconLocation.BottomRight:
                                    int thirdWidth = (int)iconAttrInfo.Width;
                                    int thirdHeight = (int)iconAttrInfo.Height;

                                    iconAttrInfo.Width = (uint)Math.Round(w / 2.0);
                                    iconAttrInfo.Height = (uint)Math.Round(h / 2.0);

                                    int l = x + w - kImageAttributeEdgePadding - thirdWidth;
                                    int t = y + h - kImageAttributeEdgePadding - thirdHeight;
                                    attrBounds = new RECT(l, t, l + (int)iconAttrInfo.Width, t + (int)iconAttrInfo.Height);
                                    break;
                            }

                            // Without the Transparent flag, a white box is painted first, so the
                            // overlay hides the avatar beneath it.
                            if ((opt.Options & OverlayIconInfo.DrawingOptions.Transparent) == 0)
                            {
                                hdcGfx.FillRectangle(new SolidBrush(Color.White), attrBounds.left, attrBounds.top, attrBounds.Size.Width, attrBounds.Size.Height);
                            }

                            // The border is offset by kImageAttributePadding up and to the left,
                            // so it sits just outside the overlay.
                            if ((opt.Options & OverlayIconInfo.DrawingOptions.Border) == OverlayIconInfo.DrawingOptions.Border)
                            {
                                hdcGfx.DrawRectangle(new Pen(Color.Black, kImageAttributePadding), attrBounds.left - kImageAttributePadding, attrBounds.top - kImageAttributePadding, attrBounds.Size.Width + kImageAttributePadding, attrBounds.Size.Height + kImageAttributePadding);
                            }

                            iconAttr.Draw(hdc.Handle, attrBounds, null);
                            iconAttr = null; // no IDisposable
                        }
                    }
                }
            }
        }

        /// Sizes this instance of StatusListControlItem so it can be rendered in the 
        /// specified graphics context based on the total allocated control width
        public int PerformLayout(IStatusListControl parent, Graphics gfx, int totalWidth, IStatusListControlLayoutStore layout)
        {
            // Returns the item's height in pixels and leaves the store holding item-relative
            // positions for Draw; totalWidth is first reduced by kEdgePadding and is used as the
            // right limit.
            StatusListControlItemLayoutStore store = layout as StatusListControlItemLayoutStore;
            if (store == null)
            {
                throw new ArgumentException("Expected IStatustListControlLayoutStore of type StatusListControlItemLayoutStore", "layout");
            }

            int itemHeight = -1;

            bool disposeFonts = fFontRepository.CallerMustDisposeFonts;
            bool disposeIcon = fIconRepository.CallerMustDisposeIcon;

            using (OptionalDisposable<Image> icon = new OptionalDisposable<Image>(fIconRepository.GetIcon(fBitmapKey), disposeIcon))
            using (OptionalDisposable<Font> dateFont = new OptionalDisposable<Font>(fFontRepository.DateFont, disposeFonts))
            using (OptionalDisposable<Font> baseFont = new OptionalDisposable<Font>(fFontRepository.NormalFont, disposeFonts))
            using (OptionalDisposable<Font> usernameFont = new OptionalDisposable<Font>(fFontRepository.UsernameFont, disposeFonts))
            {
                // Establish the layout factors
                totalWidth -= kEdgePadding;

                // Prepare the layout store
                store.Clear();

                // Layout uses the same scale factors as Draw, so the reserved avatar space matches
                // the painted size.
                float scaleX = fScaleInfo.ScaleX;
                float scaleY = fScaleInfo.ScaleY;

                int newWidth = (int)Math.Round(icon.Target.Width * scaleX);
                int newHeight = (int)Math.Round(icon.Target.Height * scaleY);

                int contentLeft = kImagePadding;
                int contentTop = kImagePadding;

                // Only the avatar is indented by depth; contentTop stays at kImagePadding.
                int iconLeft = contentLeft + (fDepth* kDepthPadding);

                string[] tok = fText.Split(new char[] { ' ', '\t', '\n', '\r' });

                // These thirds and halves mirror the bottom-right overlay geometry in Draw, so the
                // text starts right of that overlay's overhang.
                int thirdWidth = (int)Math.Round(newWidth / 3.0);
                int thirdHeight = (int)Math.Round(newHeight / 3.0);

                int bottomRightIconWidth = (int)Math.Round(newWidth / 2.0);
                int bottomRightIconHeight = (int)Math.Round(newHeight / 2.0);


                // (x1, y1) is the bottom-right overlay's top-left corner and (x2, y2) its far
                // corner. For a 48×48 icon at scale 1 and depth 0: x1 = 4 + 48 − 2 − 16 = 34, and
                // x2 = 34 + 24 = 58.
                int x1 = iconLeft + newWidth - kImageAttributeEdgePadding - thirdWidth;
                int y1 = contentTop + newHeight - kImageAttributeEdgePadding - thirdHeight;

                int x2 = x1 + bottomRightIconWidth;
                int y2 = y1 + bottomRightIconHeight;

                // Continuing the example, the text column starts at 58 + 4 + 1 = 63.
                contentLeft = x2 + kImagePadding + kPenWidth;

                // Display username
                store.UsernameLine = new TextLine(new Point(contentLeft, contentTop), fName + ": ");
                // The status text begins on the username's line, just after the measured "name: ".
                // Later lines go back to contentLeft and wrap at totalWidth, and the out value
                // replaces contentTop, which becomes the date line's top.
                int maxX = (int)gfx.MeasureString(fName + ": ", usernameFont).Width + contentLeft;

                ICollection<TextLine> lines = LineSplit.Split(gfx, baseFont.Target, fText, new Point(maxX, contentTop), contentLeft, totalWidth, out contentTop);

                foreach (TextLine line in lines)
                {
                    store.Add(line);
                }

                using (HDC hdc = new HDC(gfx))
                using (GDI native = GDI.FromHdc(hdc.Handle))
                {
                    native.Font = new FontGDI(dateFont.Target.ToHfont());
                    // A fixed sample string reserves a constant date width, so the date is
                    // right-aligned at totalWidth no matter what TimeStampText later produces; the
                    // stored text is the format it fills at draw time.
                    Size dateSize = native.GetTextExtent("~ XX WWW ago");
                    store.DateLine = new TextLine(new Point(totalWidth - dateSize.Width, contentTop), "~ {0} {1}{2} ago");
                    contentTop += dateSize.Height;

                    // Leaves a bottom margin below the date line.
                    contentTop += kEdgePadding;
                }

                // Establish reserved space for icon
                itemHeight = Math.Max(contentTop, (y2+kPenWidth)+kEdgePadding);
            }

            // The height is the larger of the text bottom and the overlay's bottom plus pen and
            // edge padding; in the example, 58 + 1 + 3 = 62, so short text still reserves room for
            // the avatar.
            return itemHeight;
        }

        /// <summary>
        /// Each call returns a new empty store; the caller passes it to PerformLayout and then to
        /// Draw.
        /// </summary>
        public IStatusListControlLayoutStore LayoutStore()
        {
            return new StatusListControlItemLayoutStore();
        }

        #endregion


        #region ITaggedControl<StatusListControlItemInfo> Members

        /// <summary>
        /// Caller-owned data attached to this item; the item itself never reads it.
        /// </summary>
        private StatusListControlItemInfo fTag;

        public StatusListControlItemInfo Tag
        {
            get
            {
                return fTag;
            }
            set
            {
                fTag = value;
            }
        }

        #endregion

    }
}
