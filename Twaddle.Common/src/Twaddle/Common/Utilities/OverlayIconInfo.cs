/*
 * Describes one overlay icon as a key, a corner to place it in, and drawing flags. All values are
 * fixed at construction and can only be read afterwards. The two-argument constructor uses
 * Transparent as its default.
 */
using System;

namespace Twaddle.Common.Utilities
{
    public sealed class OverlayIconInfo
    {
        public enum IconLocation
        {
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight
        }

        /// <summary>
        /// The flags combine, so Transparent | Border gives 3 and None is 0.
        /// </summary>
        [Flags]
        public enum DrawingOptions
        {
            None = 0x0,
            Transparent = 0x1,
            Border = 0x2
        }

        private string fKey;
        private IconLocation fLocation;
        private DrawingOptions fDrawingOptions;

        public OverlayIconInfo(string key, IconLocation location)
            : this(key, location, DrawingOptions.Transparent)
        {
        }

        public OverlayIconInfo(string key, IconLocation location, DrawingOptions options)
        {
            this.fKey = key;
            this.fLocation = location;
            this.fDrawingOptions = options;
        }

        public string Key
        {
            get { return this.fKey; }
        }

        public IconLocation Location
        {
            get { return this.fLocation; }
        }

        public DrawingOptions Options
        {
            get { return this.fDrawingOptions; }
        }
    }
}
