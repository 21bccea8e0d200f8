using System;

namespace Twaddle.Common.Twitter.Types.XmlConverter
{
	/// <summary>
	/// IXmlConverter is internal to the Twaddle.Common, and is not
	/// exposed when pulling the library from the lib, and as such
	/// is not stable for other libraries to depend upon.
	/// </summary>
	internal interface IXmlConverter
	{
		/// <summary>
		/// Convert the input object to the concrete type we are converting
		/// to from the xml representation
		/// </summary>
		object Convert (object input);
		/// <summary>
		/// The concrete type that this type is supposed to be representing
		/// </summary>
		Type ConcreteType { get; }
	}
}
