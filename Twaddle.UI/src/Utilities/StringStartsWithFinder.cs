using System;

namespace Twaddle.UI.Utilities
{
	public class StringStartsWithFinder
	{
		private string fStem;

		public StringStartsWithFinder(string stem)
		{
			fStem = stem;
		}

		/// <summary>
		/// Does a case-insensitive prefix match, so an empty stem matches every candidate.
		/// </summary>
		public bool Match(string candidate)
		{
			return candidate.StartsWith(fStem, StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
