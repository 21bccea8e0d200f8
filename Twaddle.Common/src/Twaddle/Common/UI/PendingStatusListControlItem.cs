/*
 * Paints one row of a status list for a message that is still waiting to be posted: a scaled
 * picture inside a frame with small icons in its corners, the name, the message wrapped to the row
 * width, and a line saying what state the post is in. PerformLayout must run before Draw, on a
 * store from LayoutStore. It clears that store, fills it with text positions measured with the
 * same GDI fonts that Draw later uses, and returns the row height. Draw reads those positions back
 * and picks a background from the Tag's state. For waiting and sending items it uses the colours
 * that Pulse last set, so repeated Pulse calls with a changing step make those rows throb.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Twaddle.Common.UI.Utilities;
using Twaddle.Common.Utilities;
using Twaddle.Interface;
using OpenNETCF.Drawing.Imaging;

namespace Twaddle.Common.UI {
    public class PendingStatusListControlItem: IStatusListControlItem, ITaggedControl<PendingItemInfo> {
        /// <summary>
        /// Gap between the bottom-right overlay's far edge and the text column.
        /// </summary>
        const int kImagePadding = 4;
        /// <summary>
        /// Inset of the frame from the row's left and top, and the margin kept at the row's right
        /// and bottom.
        /// </summary>
        const int kEdgePadding = 3;
        /// <summary>
        /// Inset of the corner overlay icons from the picture's edges.
        /// </summary>
        const int kImageAttributeEdgePadding = 2;
        /// <summary>
        /// Used both as the width of the black border around an overlay icon and as how far outside
        /// the icon that border starts.
        /// </summary>
        const int kImageAttributePadding = 1;
        /// <summary>
        /// The picture starts one pen width inside the frame, and the frame is that much larger
        /// than the picture.
        /// </summary>
        const int kPenWidth = 1;

        IFontRepository fFontRepository;
        IIconRepository fIconRepository;
        IGuiScaleInfo      fScaleInfo;

        /// <summary>
        /// Key passed to the icon repository for the main picture; Draw and PerformLayout each
        /// fetch the image anew by this key.
        /// </summary>
        long            fBitmapKey;
        string          fName;
        string          fText;
        DateTime        fDate;
        PendingItemInfo fTag;
        /// <summary>
        /// Corner icons drawn over the picture in the order given to the constructor, so a later
        /// one paints over an earlier one where they overlap.
        /// </summary>
        List<OverlayIconInfo> fOverlayIcon = new List<OverlayIconInfo>();

        /// <summary>
        /// Backgrounds for the pending or processing and the sending states; they stay
        /// Color.Transparent until the first Pulse call sets them.
        /// </summary>
        Color           fPendingBackground;
        Color           fSendingBackground;

        public PendingStatusListControlItem(
                IFontRepository fontRepository,
                IIconRepository iconRepository,
                IGuiScaleInfo scaleInfo,
                long bitmapKey,
                string name,
                string text,
                DateTime date,
                params OverlayIconInfo[] overlayIcon)
        {
            fFontRepository = fontRepository;
            fIconRepository = iconRepository;
            fScaleInfo      = scaleInfo;
            fBitmapKey      = bitmapKey;
            fName           = name;
            fText           = text;
            fDate           = date;
            fOverlayIcon.AddRange(overlayIcon);
            fPendingBackground = Color.Transparent;
            fSendingBackground = Color.Transparent;
        }

        /// <summary>
        /// With of 20 and step 10 the swing is 0, giving a pending colour of (150,150,230) and a
        /// sending colour of (198,230,198). At step 15 it is 25, so the blue or green channel falls
        /// to 205. Steps past the midpoint darken the row and steps before it lighten it.
        /// </summary>
        public void Pulse(
                int step,
                int of
                )
        {
            // The colour swings around the midpoint of the pulse: with of 20, step 0 gives -50 and
            // step 20 gives +50, so the blue (or green) channel would run from 280 down to 180.
            // Color.FromArgb throws outside 0..255, so the swing is held within -25..230.
            int color = Math.Max(-25, Math.Min(230, (step-of/2) * 5));
            fPendingBackground = Color.FromArgb(150, 150, 230-color);
            fSendingBackground = Color.FromArgb(198, 230-color, 198);
        }

        public string Text {
            get { return fText; }
            set { fText = value; }
        }
        public DateTime Date {
            get { return fDate; }
            set { fDate = value; }
        }

        /// <summary>
        /// Counts whole seconds from now until time, truncating toward zero and showing 0 once that
        /// moment has passed. For example, 5.7 seconds away gives "Posting in 5 seconds", and
        /// exactly one second gives "Posting in 1 second".
        /// </summary>
        static string TimeStampText(
                string             format,
                DateTime           time
                )
        {
            int age = (int) Math.Max(0, time.Subtract(DateTime.Now).TotalSeconds);
            return string.Format("Posting in {0} second{1}",
                    age,
                    age==1 ? "" : "s"
                    );
        }

        public void Draw(
                IStatusListControl parent,
                Graphics           gfx,
                Rectangle          bounds,  
                bool               even,
                bool               selected,
                IStatusListControlLayoutStore      layout)
        {
            // The store must be the type LayoutStore creates, already filled by PerformLayout for
            // this item. Its coordinates are relative to the row, so each one is offset by bounds
            // here.
            StatusListControlItemLayoutStore store = layout as StatusListControlItemLayoutStore;
            if (store == null)
                throw new ArgumentException("Expected argument of type StatusListControlItemLayoutStore", "layout");

            float scaleX = fScaleInfo.ScaleX;
            float scaleY = fScaleInfo.ScaleY;

            // These flags are read once, so every font and icon fetched in this call is wrapped
            // with the same disposal choice the repositories report.
            bool mustDisposeFonts = fFontRepository.CallerMustDisposeFonts;
            bool mustDisposeIcon = fIconRepository.CallerMustDisposeIcon;

            using (OptionalDisposable<Image> image = new OptionalDisposable<Image>(fIconRepository.GetIcon(fBitmapKey), mustDisposeIcon)) {
            using (OptionalDisposable<Font> usernameFont = new OptionalDisposable<Font>(fFontRepository.UsernameFont, mustDisposeFonts)) {
            using (OptionalDisposable<Font> infoFont     = new OptionalDisposable<Font>(fFontRepository.DateFont, mustDisposeFonts)) {
            using (SolidBrush blackBrush = new SolidBrush(Color.Black)) {

                // Fallback background, used when the state matches none of the cases below.
                Color clr            = Color.FromArgb(255, 230, 230);
                // Selection darkens the background by 16 in the channels it touches. For example,
                // a selected sent row is (150,255,150) instead of (166,255,166).
                int penalty = 0;
                if(selected) {
                    penalty = 16;
                    }

                switch (Tag.Status) {
                    case PendingItemInfo.State.Cancelled:
                    case PendingItemInfo.State.Error:
                        clr = Color.FromArgb( 
                                255,
                                198-penalty, 
                                198-penalty
                                );
                        break;

                    case PendingItemInfo.State.Processing:
                    // Pending and processing share the pulsed colour; selection darkens only its
                    // red and green and leaves the pulsing blue untouched.
                    case PendingItemInfo.State.Pending:
                        clr = Color.FromArgb( 
                                fPendingBackground.R-penalty, 
                                fPendingBackground.G-penalty,
                                fPendingBackground.B
                                );
                        break;

                    case PendingItemInfo.State.Sending:
                        clr = Color.FromArgb( 
                                fSendingBackground.R-penalty, 
                                fSendingBackground.G-penalty,
                                fSendingBackground.B-penalty
                                );
                        break;

                    case PendingItemInfo.State.Success:
                        clr = Color.FromArgb( 
                                166-penalty, 
                                255,
                                166-penalty
                                );
                        break;
                    }

                gfx.FillRectangle( 
                        new SolidBrush( clr ), 
                        bounds 
                        );

                // The picture sits one pen width inside the frame, and its size is multiplied by
                // the screen scale factors. For example, a 48x48 icon at scale 1.5 fills 72x72.
                Rectangle imageBounds = new Rectangle(
                        bounds.Left + kEdgePadding + kPenWidth,
                        bounds.Top  + kEdgePadding + kPenWidth,
                        (int) Math.Round(image.Target.Width * scaleX),
                        (int) Math.Round(image.Target.Height * scaleY)
                        );
                gfx.DrawImage(
                        image,
                        imageBounds,
                        new Rectangle( 0, 0, image.Target.Width, image.Target.Height),
                        GraphicsUnit.Pixel
                        );

                // The frame is the picture's size plus the pen width, wherever bounds starts.
                gfx.DrawRectangle(
                        new Pen(Color.Black),
                        bounds.Left+kEdgePadding,
                        bounds.Top+kEdgePadding,
                        kPenWidth+(int) Math.Round(image.Target.Width*scaleX), 
                        kPenWidth+(int) Math.Round(image.Target.Height*scaleY)
                        );

                // Text is drawn through GDI ExtTextOut on the raw device context, the same API
                // PerformLayout measured with, so wrapped lines land where their widths were
                // computed.
                using (HDC hdc = new HDC(gfx)) {
                    using (GDI gdi = GDI.FromHdc(hdc.Handle)) {
                        gdi.TextColor = Color.Black;
                        gdi.Font = new FontGDI(usernameFont.Target.ToHfont());
                        gdi.ExtTextOut(
                                bounds.Left + store.UsernameLine.TopLeft.X, 
                                bounds.Top  + store.UsernameLine.TopLeft.Y,
                                store.UsernameLine.Text);
                        // Only Pending shows a live countdown built from Date, so its wording
                        // changes on every redraw while the other states show fixed words.
                        string status = string.Empty;
                        switch (fTag.Status) {
                            case PendingItemInfo.State.Cancelled:
                                status = "Cancelled";
                                break;
                            case PendingItemInfo.State.Error:
                                status = "Error";
                                break;
                            case PendingItemInfo.State.Processing:
                                status = "Processing...";
                                break;

                            case PendingItemInfo.State.Pending:
                                status = TimeStampText(
                                        store.DateLine.Text, 
                                        Date
                                        );
                                break;

                            case PendingItemInfo.State.Sending:
                                status = "Sending...";
                                break;

                            case PendingItemInfo.State.Success:
                                status = "Sent";
                                break;
                            }

                        gdi.Font = infoFont.Target.ToHfont();
                        gdi.ExtTextOut(
                                bounds.Left + store.DateLine.TopLeft.X,
                                bounds.Top  + store.DateLine.TopLeft.Y,
                                status
                                );
                        // Body lines are every TextLine enumerated from the store, including the
                        // ellipsis entries PerformLayout added, and all are drawn with the normal
                        // font.
                        using (OptionalDisposable<Font> normalFont = new OptionalDisposable<Font>(fFontRepository.NormalFont, mustDisposeFonts)) {
                            gdi.Font = normalFont.Target.ToHfont();
                            foreach (TextLine line in store) {
                                gdi.ExtTextOut(bounds.Left + line.TopLeft.X, bounds.Top + line.TopLeft.Y, line.Text);
                                }
                            }
                        }

                // Repeats the picture rectangle from imageBounds so the overlays can be placed
                // relative to it.
                int imgLeft = bounds.Left + kEdgePadding + kPenWidth;
                int imgTop = bounds.Top + kEdgePadding + kPenWidth;
                int imgWidth = (int) Math.Round(image.Target.Width*scaleX);
                int imgHeight = (int) Math.Round(image.Target.Height*scaleY);

                // A Graphics on the same device context paints the overlay backings and borders,
                // so they sit under the icon that attrIcon.Draw puts there afterwards.
                using (Graphics hdcGfx = Graphics.FromHdc(hdc.Handle))
                foreach (OverlayIconInfo info in fOverlayIcon) {
                    // Keys the repository returns no icon for are skipped without drawing
                    // anything.
                    IImage attrIcon = fIconRepository.GetAttributeIcon(info.Key);
                    if (attrIcon!=null) {
                        ImageInfo imageInfo;
                        attrIcon.GetImageInfo(out imageInfo);

                        // Overlay icons are a third of the scaled picture, for example 16x16 on a
                        // 48x48 picture. The top-left, top-right and bottom-left ones sit flush
                        // inside the picture, kImageAttributeEdgePadding from its edges.
                        imageInfo.Width  = (uint) Math.Round(imgWidth/3.0);
                        imageInfo.Height = (uint) Math.Round(imgHeight/3.0);

                        RECT attrBounds = null;
                        switch(info.Location) {
                            case OverlayIconInfo.IconLocation.TopLeft: 
                                attrBounds = new RECT(
                                        imgLeft+kImageAttributeEdgePadding,                            
                                        imgTop+kImageAttributeEdgePadding,
                                        imgLeft+kImageAttributeEdgePadding+(int)imageInfo.Width,
                                        imgTop+kImageAttributeEdgePadding+(int)imageInfo.Height
                                        );
                                break;

                            case OverlayIconInfo.IconLocation.TopRight: 
                                attrBounds = new RECT(
                                        imgLeft+imgWidth-kImageAttributeEdgePadding-(int)imageInfo.Width,
                                        imgTop+kImageAttributeEdgePadding,
                                        imgLeft+imgWidth-kImageAttributeEdgePadding,
                                        imgTop+kImageAttributeEdgePadding+(int)imageInfo.Height
                                        );
                                break;

                            case OverlayIconInfo.IconLocation.BottomLeft: 
                                attrBounds = new RECT(
                                        imgLeft+kImageAttributeEdgePadding,
                                        imgTop+imgHeight-kImageAttributeEdgePadding-(int)imageInfo.Height,
                                        imgLeft+kImageAttributeEdgePadding+(int)imageInfo.Width,
                                        imgTop+imgHeight-kImageAttributeEdgePadding
                                        );
                                break;

                            // The bottom-right icon is anchored as if it were a third in size but
                            // drawn at half size, so it runs past the picture's right and bottom
                            // edges. On a 48x48 picture starting at row x 4, it spans 34 to 58,
                            // six pixels beyond the picture's edge at 52. PerformLayout reserves
                            // exactly this overhang through imgAttrSecondLeft and
                            // imgAttrSecondTop, so the text and the row height clear it.
                            case OverlayIconInfo.IconLocation.BottomRight: 
                                int thirdWidth = (int) imageInfo.Width;
                                int thirdHeight = (int) imageInfo.Height;
                                imageInfo.Width  = (uint)Math.Round(imgWidth/2.0);
                                imageInfo.Height = (uint)Math.Round(imgHeight/2.0);

                                int imgAttrLeft   = imgLeft+imgWidth-kImageAttributeEdgePadding-thirdWidth;
                                int imgAttrTop    = imgTop+imgHeight-kImageAttributeEdgePadding-thirdHeight;
                                attrBounds = new RECT(
                                         imgAttrLeft,
                                         imgAttrTop,
                                         imgAttrLeft+(int)imageInfo.Width,
                                         imgAttrTop+(int)imageInfo.Height
                                        );
                                break;
                            }
                        // Unless the Transparent flag is set, the icon gets a white backing box
                        // that hides the picture beneath it.
                        if ((info.Options & OverlayIconInfo.DrawingOptions.Transparent) == 0) {
                            hdcGfx.FillRectangle( 
                                    new SolidBrush( Color.White ), 
                                    attrBounds.left, 
                                    attrBounds.top,
                                    attrBounds.Size.Width,
                                    attrBounds.Size.Height
                                    );
                            }

                        // The rectangle starts one pixel up and left of the icon and is one pixel
                        // wider and taller, so the frame lies just outside the icon on every side.
                        if ((info.Options & OverlayIconInfo.DrawingOptions.Border) 
                                == OverlayIconInfo.DrawingOptions.Border)  {
                            hdcGfx.DrawRectangle(
                                    new Pen(Color.Black, kImageAttributePadding),
                                    attrBounds.left-kImageAttributePadding, 
                                    attrBounds.top-kImageAttributePadding,
                                    attrBounds.Size.Width+kImageAttributePadding,
                                    attrBounds.Size.Height+kImageAttributePadding
                                    );
                            }

                        attrIcon.Draw(hdc.Handle, attrBounds, null);

                        attrIcon = null;
                        }
                    }
                    }
                }
            }}}
        }

        public int PerformLayout(
                IStatusListControl          parent, 
                Graphics          gfx, 
                int               totalWidth, 
                IStatusListControlLayoutStore layout
                )
        {
            // PerformLayout returns the row height in pixels: the larger of the bottom of the text
            // block and the bottom of the bottom-right overlay, each plus padding.
            StatusListControlItemLayoutStore store = layout as StatusListControlItemLayoutStore;
            if (store == null)
                throw new ArgumentException("Expected IStatustListControlLayoutStore of type StatusListControlItemLayoutStore", "layout");

            int height = -1;

            bool mustDisposeFonts = fFontRepository.CallerMustDisposeFonts;
            bool mustDisposeIcon = fIconRepository.CallerMustDisposeIcon;

            using (OptionalDisposable<Image> image = new OptionalDisposable<Image>(fIconRepository.GetIcon(fBitmapKey), mustDisposeIcon)) {
            using (OptionalDisposable<Font> infoFont = new OptionalDisposable<Font>(fFontRepository.DateFont, mustDisposeFonts)) {
            using (OptionalDisposable<Font> normalFont = new OptionalDisposable<Font>(fFontRepository.NormalFont, mustDisposeFonts)) {
            using (OptionalDisposable<Font> usernameFont = new OptionalDisposable<Font>(fFontRepository.UsernameFont, mustDisposeFonts)) {

                // Text wraps against totalWidth less the edge padding, which leaves a right margin
                // the same size as the left inset.
                totalWidth -= kEdgePadding;


                // The store is reused across layouts, so lines from a previous width are dropped
                // first.
                store.Clear();

                float scaleX = fScaleInfo.ScaleX;
                float scaleY = fScaleInfo.ScaleY;

                int scaledWidth  = (int) Math.Round(image.Target.Width *scaleX);
                int scaledHeight = (int) Math.Round(image.Target.Height*scaleY);

                int curY = kEdgePadding + kPenWidth;
                int curX = kEdgePadding + kPenWidth;

                string[] chunks = fText.Split( new char[] { ' ', '\t', '\n', '\r' } );

                // The layout repeats Draw's overlay geometry to find where the overhanging
                // bottom-right icon ends. For a 48x48 picture at scale 1, curX starts at 4,
                // attrLeft is 34, imgAttrSecondLeft is 58 and the text column starts at 63.
                // imgAttrSecondTop is also 58, which makes the minimum row height 62.
                int attrWidth = (int)Math.Round(scaledWidth/3.0);
                int attrHeight = (int)Math.Round(scaledHeight/3.0);
                int halfWidth = (int)Math.Round(scaledWidth/2.0);
                int halfHeight = (int)Math.Round(scaledHeight/2.0);
                int attrLeft = curX + scaledWidth - kImageAttributeEdgePadding - attrWidth;
                int imgAttrTop = curY + scaledHeight - kImageAttributeEdgePadding - attrHeight;
                int imgAttrSecondLeft = attrLeft + halfWidth;
                int imgAttrSecondTop  = imgAttrTop + halfHeight;
                curX = imgAttrSecondLeft + kImagePadding + kPenWidth;

                store.UsernameLine = new TextLine(
                        new Point(
                            curX, 
                            curY
                            ),
                        fName + ": "
                        );

                // The first body line starts right after the name on the same row; later lines
                // return to the text column.
                curX = (int) gfx.MeasureString( 
                        fName+": ",
                        usernameFont
                        ).Width + curX;

                using (HDC hdc = new HDC(gfx)) {
                    using (GDI gdi = GDI.FromHdc(hdc.Handle)) {

                        // The normal font is selected for measuring because Draw prints the body
                        // lines in that font.
                        gdi.Font = new FontGDI(normalFont.Target.ToHfont());

                        int[] distance;
                        int fitChars;

                        // Tabs and line breaks become spaces, so the text is reflowed as a single
                        // paragraph.
                        string textToPrint = fText.Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' ');

                        const string kEllipsis = "...";
                        // Measured once and reserved at the end of a line whenever a word has to
                        // be cut.
                        int ellipsisLength = gdi.GetTextExtent(kEllipsis).Width;

                        while (textToPrint.Length > 0) {
                            // Only one leading space is removed per line, so a run of spaces
                            // leaves the rest at the start of the next line.
                            if (textToPrint[0] == ' ')
                                textToPrint = textToPrint.Remove(0, 1);

                            // fitChars is how many characters fit in the space left on this line.
                            // The code reads distance[k-1] as the width of the first k characters.
                            Size size = gdi.GetTextExtent(
                                    textToPrint,
                                    totalWidth-curX,
                                    out distance,
                                    out fitChars
                                    );

                            if (fitChars == textToPrint.Length) {
                                store.Add(new TextLine(new Point(curX, curY), textToPrint));
                                textToPrint = string.Empty;
                                }
                            else {
                                // The search runs backward from index fitChars, so a space just
                                // after the part that fits also counts. For "hello world" with
                                // "hello w" fitting (fitChars 7), it finds the space at 5 and
                                // prints "hello". That leaves " world", whose leading space is
                                // stripped on the next pass.
                                int breakingPos = textToPrint.LastIndexOf(' ', fitChars, fitChars);
                                if (breakingPos != -1) {
                                    store.Add(new TextLine(new Point(curX, curY), textToPrint.Substring(0, breakingPos)));
                                    textToPrint = textToPrint.Remove(0, breakingPos);
                                    }
                                else {
                                    // With no space to break at, the loop walks back from fitChars
                                    // to the longest prefix that still leaves room for the
                                    // ellipsis after it. The ellipsis is placed where that prefix
                                    // ends.
                                    int maxDistance = totalWidth-curX-ellipsisLength;
                                    int ellipsisDistance = 0;
                                    int index = fitChars;
                                    while (index > 0) {
                                        if (distance[index-1] <= maxDistance) {
                                            ellipsisDistance = curX + distance[index-1];
                                            break;
                                            }
                                        index--;
                                        }
                                    store.Add(new TextLine(new Point(curX, curY), textToPrint.Substring(0, index)));
                                    store.Add(new TextLine(new Point(ellipsisDistance, curY), kEllipsis));
                                    // Whatever was not printed carries over to the next line, so a
                                    // long word is split across lines, not dropped; a line at the
                                    // left of the text column that takes nothing is as wide as
                                    // every later one, so there the ellipsis ends the text.
                                    textToPrint = (index == 0 && curX == imgAttrSecondLeft + kPenWidth + kImagePadding) ? string.Empty : textToPrint.Remove(0, index);
                                    }
                                }

                            // Every line after the first starts at the text column, one measured
                            // line height lower.
                            curX = imgAttrSecondLeft + kPenWidth + kImagePadding;
                            curY += size.Height;
                            }


                        gdi.Font = new FontGDI(infoFont.Target.ToHfont());

                        // The status line is right-aligned using the width of a sample of the
                        // countdown wording and is placed under the last text line. Draw uses only
                        // this line's position and writes the state wording there.
                        Size infoSize = gdi.GetTextExtent("Posting in XX secondX");
                        store.DateLine = new TextLine(
                                new Point(totalWidth-infoSize.Width, curY),
                                "~ {0} {1}{2} ago"
                                );
                        curY += infoSize.Height;
                        curY += kEdgePadding;

                        height = Math.Max(curY, imgAttrSecondTop+kPenWidth+kEdgePadding);

                        }
                    }
                }}}}

            return height;
        }

        /// <summary>
        /// Creates the store type that Draw and PerformLayout require. Sharing one store between
        /// items would let one item's layout replace another's, since PerformLayout clears and
        /// refills it.
        /// </summary>
        public IStatusListControlLayoutStore LayoutStore() {
            return new StatusListControlItemLayoutStore();
        }
        /// <summary>
        /// The state in Tag picks both the background and the status wording in Draw, which reads
        /// it without a null check, so it must be set before drawing.
        /// </summary>
        public PendingItemInfo Tag {
            get { return fTag; }
            set { fTag = value; }
            }

        }
    }
