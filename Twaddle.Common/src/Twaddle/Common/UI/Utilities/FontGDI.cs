/*
 * Holds a GDI font handle as a value type whose equality, hashing and conversions depend on the
 * handle alone; it never deletes the handle.
 */
using System;

namespace Twaddle.Common.UI.Utilities
{
    public struct FontGDI
    {
        public static FontGDI Empty
        {
            get
            {
                // Built through the implicit IntPtr conversion, so the result has IsEmpty true and
                // equals default(FontGDI).
                return (IntPtr)0;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return this.m_hfont == IntPtr.Zero;
            }
        }

        public FontGDI(IntPtr hfont)
        {
            this.m_hfont = hfont;
        }

        public override bool Equals(object obj)
        {
            if (obj is FontGDI)
                return this.m_hfont == ((FontGDI)obj).m_hfont;
            // A non-FontGDI object is unboxed as IntPtr, so a boxed IntPtr holding the same handle
            // compares equal.
            return (IntPtr)this == (IntPtr)obj;
        }

        public override int GetHashCode()
        {
            return this.m_hfont.GetHashCode();
        }

        public static bool operator !=(FontGDI a, FontGDI b)
        {
            return a.m_hfont != b.m_hfont;
        }

        public static bool operator ==(FontGDI a, FontGDI b)
        {
            return a.m_hfont == b.m_hfont;
        }

        public static explicit operator IntPtr(FontGDI font)
        {
            return font.m_hfont;
        }

        public static implicit operator FontGDI(IntPtr hfont)
        {
            return new FontGDI(hfont);
        }

        private IntPtr m_hfont;
    }
}
