/*
 * Owns a GDI pen handle and deletes it once, on Dispose or finalisation, then zeroes it so a later
 * release does nothing.
 */
using System;

namespace Twaddle.UI.Utilities
{
	public class PenGDI : IDisposable
	{
		public static PenGDI Empty = new PenGDI(IntPtr.Zero);
		IntPtr m_hpen;

		public PenGDI(IntPtr hpen)
		{
			m_hpen = hpen;
		}

		~PenGDI()
		{
			Release();
		}

		public void Dispose()
		{
			Release();
			GC.SuppressFinalize(this);
		}

		public bool IsEmpty()
		{
			return m_hpen == IntPtr.Zero;
		}

		public static explicit operator IntPtr(PenGDI pen)
		{
			return pen.m_hpen;
		}

		/// <summary>
		/// Each conversion makes a new owner, which deletes the handle when disposed or finalised.
		/// </summary>
		public static implicit operator PenGDI(IntPtr hpen)
		{
			return new PenGDI(hpen);
		}

		private void Release()
		{
			if (m_hpen != IntPtr.Zero)
			{
				Win32.DeleteObject(m_hpen);
				m_hpen = IntPtr.Zero;
			}
		}
	}
}
