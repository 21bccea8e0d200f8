namespace Twaddle.Common.UI.Utilities
{
    public static partial class GUI
    {
        /// <summary>
        /// Id of this process, for telling its own windows from those of other applications.
        /// </summary>
        private static readonly uint fPID = (uint)System.Diagnostics.Process.GetCurrentProcess().Id;
    }
}
