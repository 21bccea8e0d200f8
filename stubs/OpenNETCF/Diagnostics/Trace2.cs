// Stand-in for OpenNETCF.Diagnostics.Trace2: each trace line goes to standard error.
using System;

namespace OpenNETCF.Diagnostics
{
	public static class Trace2
	{
		public static void WriteLine(string message)
		{
			// Console.Error is synchronised, so lines written from pool threads do not mix.
			Console.Error.WriteLine(message);
		}
	}
}
