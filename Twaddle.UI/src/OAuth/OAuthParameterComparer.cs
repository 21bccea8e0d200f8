/*
 * Orders OAuth parameters by name, then by value, using ordinal comparison.
 */
using System;
using System.Collections.Generic;
using Twaddle.Interface;

namespace Twaddle.UI.OAuth
{
	class OAuthParameterComparer : IComparer<IOAuthParameter>
	{
		#region IComparer<IOAuthParameter> Members

		public int Compare(IOAuthParameter x, IOAuthParameter y)
		{
			int toReturn = string.Compare(x.Name, y.Name, StringComparison.Ordinal);
			if (toReturn == 0)
			{
				// The comparison is ordinal, so for two parameters both named "a", "10" sorts
				// before "2" because '1' is less than '2'.
				toReturn = string.Compare(x.Value, y.Value, StringComparison.Ordinal);
			}

			return toReturn;
		}

		#endregion
	}
}
