// Stand-in for OpenNETCF.Win32: the program imports it but uses none of its members.
namespace OpenNETCF.Win32
{
	public static class Win32Window
	{
	}
}
