// Stand-in for OpenNETCF.Drawing: the program imports it but uses none of its members.
namespace OpenNETCF.Drawing
{
	public static class GraphicsEx
	{
	}
}
