// Stand-in for the OpenNETCF namespace: the program imports it but uses none of its members.
namespace OpenNETCF
{
	public static class Environment2
	{
	}
}
