namespace Twaddle
{
	/// <summary>
	/// Settings keys and defaults that the plugins read too. Twaddle.UI.Constants refers to these
	/// rather than repeating them.
	/// </summary>
	public static class Constants
	{
		public const string StatusToDisplay = "StatusesToDisplay";

		public static class Default
		{
			public const int StatusToDisplay = 20;
		}

		public static class Settings
		{
			public static class Client
			{
				public enum ScrollSpeedSettings
				{
					VerySlow,
					Slow,
					Medium,
					Fast,
					VeryFast
				}
			}
		}
	}
}
