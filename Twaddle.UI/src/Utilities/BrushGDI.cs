/*
 * Owns a GDI brush handle and deletes it with DeleteObject on Dispose or finalization, unless the
 * handle was marked as a stock brush, in which case it is only forgotten.
 */
using System;

namespace Twaddle.UI.Utilities
{
    public class BrushGDI : IDisposable
    {
        /// <summary>
        /// Wraps the zero handle, so releasing it does nothing.
        /// </summary>
        public static BrushGDI Empty = new BrushGDI(IntPtr.Zero);

        protected IntPtr m_hbrush = IntPtr.Zero;
        private bool m_stock = false;

        #region Constructor & Destructor

        protected BrushGDI()
        {
        }

        public BrushGDI(IntPtr hbrush)
        {
            m_hbrush = hbrush;
        }

        public BrushGDI(IntPtr hbrush, bool stock)
        {
            m_hbrush = hbrush;
            m_stock = stock;
        }

        /// <summary>
        /// The finalizer frees a handle that was never disposed; Dispose releases the handle and
        /// then suppresses this finalizer.
        /// </summary>
        ~BrushGDI() { Release(); }
        #endregion

        #region Implementation of IDisposable
        /// <summary>
        /// Release the GDI resource if one exists.
        /// </summary>
        public void Dispose() { Release(); GC.SuppressFinalize(this); }
        #endregion

        #region Cast operators for the underlying GDI handle

        public static explicit operator IntPtr(BrushGDI brush)
        {
            if (brush == null) return IntPtr.Zero;
            return brush.m_hbrush;
        }

        /// <summary>
        /// Any IntPtr converted this way is wrapped as non-stock, so the new wrapper will delete
        /// that handle when released.
        /// </summary>
        public static implicit operator BrushGDI(IntPtr hbrush)
        {
            return new BrushGDI(hbrush);
        }

        #endregion

        #region Private methods

        private void Release()
        {
            if (m_hbrush != IntPtr.Zero)
            {
                if (!m_stock)
                    Twaddle.UI.Utilities.Win32.DeleteObject(m_hbrush);
                // Zeroing the handle makes a second Release do nothing, whether it comes from a
                // repeated Dispose or from Dispose followed by the finalizer.
                m_hbrush = IntPtr.Zero;
            }
        }

        #endregion
    }
}
