// Stand-in for the Imaging API's IImagingFactory interface: decodes image files and streams.
using OpenNETCF.Runtime.InteropServices.ComTypes;

namespace OpenNETCF.Drawing.Imaging
{
	public interface ImagingFactory
	{
		int CreateImageFromStream(IStream stream, out IImage image);
		int CreateImageFromFile(string filename, out IImage image);
	}
}
