using System;
using System.Drawing;

using OpenNETCF.Drawing.Imaging;

namespace Twaddle.Common.UI
{
	/// <summary>
	/// IIconRepository provides both a mechanism for collating all
	/// icons used in the UI process, as well as caching these icons.
	/// 
	/// This interface is different to IImageRepository in that it
	/// supports caching and webrequests of user icons
	/// </summary>
	public interface IIconRepository
	{
		/// <summary>
		/// Fetch an icon by key
		/// </summary>
		/// <param name="key">Usually, the status user id</param>
		/// <returns>Icon</returns>
		Image GetIcon (long key);
		/// <summary>
		/// Fetch an icon by attribute string
		/// </summary>
		/// <param name="key">Attribute</param>
		IImage GetAttributeIcon (string key);
		/// <summary>
		/// Caller must dispose the returned icon when non dirty icons are returned
		/// </summary>
		bool CallerMustDisposeIcon { get; }
	}
}
