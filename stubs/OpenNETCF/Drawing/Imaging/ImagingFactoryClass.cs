// Stand-in for the Imaging API's ImagingFactory coclass: a plain managed class that decodes PNG and
// JPEG with System.Drawing, since COM activation is not available here.
using System;
using System.Drawing;
using System.IO;
using OpenNETCF.Runtime.InteropServices.ComTypes;

namespace OpenNETCF.Drawing.Imaging
{
	public class ImagingFactoryClass : ImagingFactory
	{
		private const int E_FAIL = unchecked((int)0x80004005);

		public int CreateImageFromStream(IStream stream, out IImage image)
		{
			return Decode(((StreamOnFile)stream).Stream, out image);
		}

		public int CreateImageFromFile(string filename, out IImage image)
		{
			try
			{
				using (FileStream stream = File.OpenRead(filename))
				{
					return Decode(stream, out image);
				}
			}
			catch (IOException)
			{
				image = null;
				return E_FAIL;
			}
		}

		/// <summary>
		/// Bad data gives E_FAIL and a null image, as the native factory does.
		/// </summary>
		private static int Decode(Stream stream, out IImage image)
		{
			try
			{
				using (System.Drawing.Image decoded = System.Drawing.Image.FromStream(stream))
				{
					// The copy is a 32-bit ARGB bitmap of its own, free of the stream.
					image = new DecodedImage(new Bitmap(decoded));
				}
				return 0;
			}
			catch (ArgumentException)
			{
				image = null;
				return E_FAIL;
			}
		}
	}
}
