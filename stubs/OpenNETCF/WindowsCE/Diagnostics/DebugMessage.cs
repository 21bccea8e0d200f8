// Stand-in for OpenNETCF.WindowsCE.Diagnostics: the program imports it but uses none of its members.
namespace OpenNETCF.WindowsCE.Diagnostics
{
	public static class DebugMessage
	{
	}
}
