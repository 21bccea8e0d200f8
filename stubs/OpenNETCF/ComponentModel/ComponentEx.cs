// Stand-in for OpenNETCF.ComponentModel: the program imports it but uses none of its members.
namespace OpenNETCF.ComponentModel
{
	public static class ComponentEx
	{
	}
}
