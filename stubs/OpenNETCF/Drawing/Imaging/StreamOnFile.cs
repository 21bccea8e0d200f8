// Stand-in for OpenNETCF.Drawing.Imaging.StreamOnFile: a managed stream offered as an IStream.
using System.IO;
using OpenNETCF.Runtime.InteropServices.ComTypes;

namespace OpenNETCF.Drawing.Imaging
{
	public class StreamOnFile : IStream
	{
		private Stream fStream;

		public StreamOnFile(Stream stream)
		{
			fStream = stream;
		}

		internal Stream Stream
		{
			get { return fStream; }
		}
	}
}
