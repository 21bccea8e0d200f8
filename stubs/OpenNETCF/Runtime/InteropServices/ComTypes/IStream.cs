// Stand-in for OpenNETCF's COM IStream: a stream handed to the imaging factory.
namespace OpenNETCF.Runtime.InteropServices.ComTypes
{
	public interface IStream
	{
	}
}
