/*
 * Opens the device camera dialog through the native SHCameraCapture call in Aygshell.dll and
 * returns the path of the captured file. Both CaptureImage overloads fill in defaults for still
 * capture and then call Capture. Capture copies its arguments into the marshalled structure, calls
 * the native function, and reads the file path back from that same structure. It returns true only
 * when the native result is 0; any other result, or any exception, gives false and a null
 * filename.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Twaddle.Plugin.Basic.PicturePostFormControl
{
    public static class Camera
    {
        #region enums and structures
        /// <summary>
        /// The numeric values of these enums are written into the native structure, so they must
        /// not be renumbered.
        /// </summary>
        public enum Mode
        {
            Still = 0,
            VideoOnly = 1,
            VideoWithAudio = 2
        }

        public enum Quality
        {
            Default = 0,
            Low = 1,
            Normal = 2,
            High = 3
        }

        public enum VideoTypes
        {
            All = 0xFFFF,
            Standard = 0x0001,
            Messaging = 0x0002
        }

        /// <summary>
        /// Field order, sequential layout and Unicode strings must match the native structure
        /// exactly; reordering fields would corrupt the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct struSHCAMERACAPTURE
        {
            public uint cbSize;
            public IntPtr hwndOwner;
            /// <summary>
            /// Fixed 260-character buffer inside the structure; the native call writes the chosen
            /// file path back into it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szFile;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pszInitialDir;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pszDefaultFileName;            
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pszTitle;
            public Quality StillQuality;
            public VideoTypes VideoTypes;
            public uint nResolutionWidth;
            public uint nResolutionHeight;
            public uint nVideoTimeLimit;
            public Mode Mode;
        }
        #endregion

        /// <summary>
        /// SetLastError keeps the native error code for Marshal.GetLastWin32Error, although Capture
        /// itself reads only the return value.
        /// </summary>
        [DllImport("Aygshell.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern int SHCameraCapture(ref struSHCAMERACAPTURE pshCamCapture);

        public static bool CaptureImage(string directory, string file, Size dimensions, Quality quality, out string filename)
        {
            // Default overload: supplies a fixed window title.
            return CaptureImage(directory, file, dimensions, quality, "Twaddle: Capture Image", out filename);
        }

        public static bool CaptureImage(string directory, string file, Size dimensions, Quality quality, string title, out string filename)
        {
            // Still capture: all video types, no video time limit and Mode.Still are passed along.
            return Capture(directory, file, dimensions, title, quality, VideoTypes.All, 0, Mode.Still, out filename);
        }

        public static bool Capture(string directory, string defaultFilename, Size dimensions, string windowTitle, Quality quality, VideoTypes videoType, uint videoTimeLimit, Mode mode, out string filename)
        {
            bool success = false;
            // Null until success, so every failure path, including an exception, returns a null
            // filename.
            filename = null;

            try
            {
                // initialize the structure with our parameters
                struSHCAMERACAPTURE capture = new struSHCAMERACAPTURE();
                // The native side checks cbSize, so it holds the marshalled size of the structure,
                // not the managed one.
                capture.cbSize = (uint)Marshal.SizeOf(capture);
                capture.hwndOwner = IntPtr.Zero;
                // The default name also seeds the path buffer, which the dialog may overwrite.
                capture.szFile = defaultFilename;
                capture.pszInitialDir = directory;
                capture.pszDefaultFileName = defaultFilename;
                capture.pszTitle = windowTitle;
                capture.StillQuality = quality;
                capture.VideoTypes = videoType;
                // The casts are unchecked, so a negative Size value becomes a very large unsigned
                // number.
                capture.nResolutionHeight = (uint)dimensions.Height;
                capture.nResolutionWidth = (uint)dimensions.Width;
                capture.nVideoTimeLimit = videoTimeLimit;
                capture.Mode = mode;

                // call the native method
                int result = SHCameraCapture(ref capture);
                // check the result
                if (result == 0)
                {
                    // Read back from the structure after the call, because the native side fills
                    // szFile in through the ref parameter.
                    filename = capture.szFile;
                    success = true;
                }
            }
            catch (Exception)
            {
                success = false;
            }
            return success;
        }
    }
}
