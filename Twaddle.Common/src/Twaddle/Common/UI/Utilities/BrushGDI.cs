/*
 * Wraps a GDI brush handle so it is deleted once, by Dispose or else the finalizer, unless it was
 * marked as a stock brush, which is only forgotten. Conversions to and from IntPtr let the wrapper
 * stand in for the raw handle.
 */
using System;

namespace Twaddle.Common.UI.Utilities
{
    public class BrushGDI : IDisposable
    {
        protected BrushGDI()
        {
        }

        public BrushGDI(IntPtr hbrush)
        {
            this.m_hbrush = hbrush;
        }

        public BrushGDI(IntPtr hbrush, bool stock)
        {
            this.m_hbrush = hbrush;
            this.m_stock = stock;
        }

        ~BrushGDI()
        {
            this.Release();
        }

        public static explicit operator IntPtr(BrushGDI brush)
        {
            if (brush == null)
                return IntPtr.Zero;

            return brush.m_hbrush;
        }

        /// <summary>
        /// Each conversion builds a new non-stock wrapper that owns the handle and will delete it.
        /// </summary>
        public static implicit operator BrushGDI(IntPtr hbrush)
        {
            return new BrushGDI(hbrush);
        }

        public static bool operator ==(BrushGDI brush, IntPtr hbrush)
        {
            // A null wrapper converts to IntPtr.Zero, so it equals IntPtr.Zero here.
            return (IntPtr)brush == hbrush;
        }

        public static bool operator !=(BrushGDI brush, IntPtr hbrush)
        {
            return (IntPtr)brush != hbrush;
        }

        private void Release()
        {
            if (m_hbrush != IntPtr.Zero)
            {
                if (!this.m_stock)
                {
                    Win32.DeleteObject(m_hbrush);
                }
                // Zeroing the handle makes a repeated Release do nothing.
                this.m_hbrush = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            // Ensure all GDI resources are released
            Release();

            // Remove this object from the finalization queue
            GC.SuppressFinalize(this);
        }

        public static BrushGDI Empty = new BrushGDI(IntPtr.Zero);
        
        protected IntPtr m_hbrush;

        private bool m_stock;
    }
}
