namespace Twaddle.UI.Events
{
	/// <summary>
	/// Holds the one event hub of the program, handed out both to raise events and to subscribe to
	/// them.
	/// </summary>
	static class SourceManager
	{
		private static ASyncRaiser fEventSource;

		public static void Init()
		{
			fEventSource = new ASyncRaiser();
		}

		public static ASyncRaiser EventSource
		{
			get { return fEventSource; }
		}
	}
}
