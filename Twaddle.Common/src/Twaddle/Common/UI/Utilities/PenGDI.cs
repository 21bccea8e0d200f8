using System;

namespace Twaddle.Common.UI.Utilities
{
    /// <summary>
    /// Clase de utilidades para la creación y uso de lapices GDI.
    /// </summary>
    public class PenGDI : IDisposable
    {
        /// <summary>
        /// Puntero GDI asociado.
        /// </summary>
        private IntPtr m_hpen;

        /// <summary>
        /// Instancia un lapiz GDI a partir de los parametros indicados.
        /// </summary>
        /// <param name="hpen">Puntero en memoria del lapiz GDI.</param>
        public PenGDI(IntPtr hpen)
        {
            // The pen takes ownership of the handle: Dispose or the finalizer deletes it, so the
            // same handle must not be wrapped twice.
            this.m_hpen = hpen;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~PenGDI()
        {
            this.Release();
        }

        /// <summary>
        /// Libera el HPen al eliminar el objeto Pen.
        /// </summary>
        public void Dispose()
        {
            this.Release();
            // Once the handle is released here the finalizer has nothing left to do, so it is
            // skipped.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Instancia GDI vacía.
        /// </summary>
        public static PenGDI Empty = new PenGDI(IntPtr.Zero);

        /// <summary>
        /// Indica si la instancia es un lapiz vacio.
        /// </summary>
        public bool IsEmpty()
        {
            return this.m_hpen == IntPtr.Zero;
        }

        /// <summary>
        /// Explicit operator para la convesion PenGDI => IntPtr.
        /// </summary>
        public static explicit operator IntPtr(PenGDI pen)
        {
            return pen.m_hpen;
        }

        /// <summary>
        /// Implicit operator para la convesion IntPtr => PenGDI.
        /// </summary>
        public static implicit operator PenGDI(IntPtr hpen)
        {
            // Every conversion creates a new owner, so converting the same handle twice leads to a
            // double delete.
            return new PenGDI(hpen);
        }

        /// <summary>
        /// Libera el HPen de PenGDI.
        /// </summary>
        private void Release()
        {
            // A zero handle marks an empty or already released pen, so repeated calls and the
            // shared Empty instance never delete anything.
            if (this.m_hpen != IntPtr.Zero)
            {
                Win32.DeleteObject(this.m_hpen);
                this.m_hpen = IntPtr.Zero;
            }
        }
    }
}
