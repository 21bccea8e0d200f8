using System.Collections.Generic;
using System.Windows.Forms;

namespace Twaddle.Interface
{
	/// <summary>
	/// A menu item that carries named values, so a click handler can find what the item is for.
	/// </summary>
	public class TaggedMenuItem : MenuItem
	{
		private Dictionary<string, object> fTags = new Dictionary<string, object>();

		public TaggedMenuItem()
		{
		}

		public TaggedMenuItem(string text)
			: base(text)
		{
		}

		/// <summary>
		/// Replaces any value already stored under the key.
		/// </summary>
		public void SetTag<T>(string key, T value)
		{
			fTags[key] = value;
		}

		public T TypedTag<T>(string key)
		{
			return (T)fTags[key];
		}
	}
}
