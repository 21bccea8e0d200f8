// Stand-in for OpenNETCF.Net: the program imports it but uses none of its members.
namespace OpenNETCF.Net
{
	public static class AdapterCollection
	{
	}
}
