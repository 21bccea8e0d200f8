/*
 * Matches users whose screen name starts with the given text, ignoring case, so "ab" matches
 * "AbcUser".
 */
using System;
using Twaddle.Interface.Twitter;

namespace Twaddle.UI.Utilities
{
	public class ScreenNameFinder
	{
		private string fName;

		public ScreenNameFinder(string name)
		{
			fName = name;
		}

		public bool Match(IUserWithStatus target)
		{
			return target.ScreenName.StartsWith(fName, StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
