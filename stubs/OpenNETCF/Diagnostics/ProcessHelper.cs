// Stand-in for OpenNETCF.Diagnostics.ProcessHelper: the id of the running process.
using System.Diagnostics;

namespace OpenNETCF.Diagnostics
{
	public static class ProcessHelper
	{
		public static int GetCurrentProcessID()
		{
			return Process.GetCurrentProcess().Id;
		}
	}
}
