using System;
using System.Drawing;

namespace Twaddle.Common.UI.Utilities
{
	/// <summary>
	/// Wrapper for an HDC type handle.
	/// </summary>    
    public class HDC : IDisposable
    {
        private Graphics fGfx;
        private IntPtr fHDC;

        /// <summary>
        /// Initializes a new instance of the HDC class.
        /// </summary>
        public HDC(Graphics gfx)
        {
            fGfx = gfx;
            // Obtains the device context at construction; the Graphics keeps it held until this
            // wrapper is disposed.
            fHDC = fGfx.GetHdc();
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~HDC()
        {
            Dispose(false);
        }

        /// <summary>
        /// Get the HDC handle.
        /// </summary>
        public IntPtr Handle
        {
            get { return fHDC; }
        }

        /// <summary>
        /// Implict cast to the handle.
        /// </summary>
        /// <param name="hdc">The HDC instance.</param>
        /// <returns>The handle for the device context.</returns>
        public static implicit operator IntPtr(HDC hdc)
        {
            // Lets an instance be passed directly wherever a native device context IntPtr is
            // expected.
            return hdc.Handle;
        }

        #region IDisposable Members

        /// <summary>
        /// Dispose of the resource.
        /// </summary>
        public void Dispose()
        {
            Dispose(false);
            // Stops the finalizer from releasing the handle again after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            fGfx.ReleaseHdc(fHDC);
        }

        #endregion
    }
}
