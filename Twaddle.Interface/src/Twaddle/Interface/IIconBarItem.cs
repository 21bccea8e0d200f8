using System;
using System.Drawing;
using Twaddle.Interface;

namespace Twaddle.Interface
{
    /// <summary>
    /// Represents a draw flag for a selected item.
    /// </summary>
    [Flags]
    public enum IIconBarItemDrawFlags
    {
        /// <summary>
        /// Values combine, so an item that is both odd and selected gets Odd | Selected = 0x03.
        /// </summary>
        None = 0x00,
        Odd = 0x01,
        Selected = 0x02
    }

    /// <summary>
    /// Represents an item within the icon bar.
    /// </summary>
    public interface IIconBarItem : IDisposable
    {
        void Draw(IIconBar parent, IFontRepository fontRepo, Graphics gfx, Rectangle bounds, IIconBarItemDrawFlags flags);
        /// <summary>
        /// Reports the size this item needs within totalArea, using the bar's graphics.
        /// </summary>
        Size RequiredSize(IIconBar parent, Graphics gfx, Rectangle totalArea);
        void Init(IIconBar parent);

        /// <summary>
        /// Called repeatedly, in order to perform timer related things.
        /// </summary>
        void Pulse();
    }
}
