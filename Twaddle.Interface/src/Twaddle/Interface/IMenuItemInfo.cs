using System.Windows.Forms;

namespace Twaddle.Interface
{
	/// <summary>
	/// A menu entry and the category it is grouped under (one of the MenuCategory names).
	/// </summary>
	public interface IMenuItemInfo
	{
		string Category { get; }
		MenuItem MenuItem { get; }
	}

	public static class MenuCategory
	{
		public const string Tweet = "Tweet";
		public const string User = "User";
		public const string Messaging = "Messaging";
		public const string URL = "URL";
		public const string Clipboard = "Clipboard";
	}

	public class MenuItemInfo : IMenuItemInfo
	{
		private string fCategory;
		private MenuItem fMenuItem;

		public MenuItemInfo(string category, MenuItem item)
		{
			fCategory = category;
			fMenuItem = item;
		}

		public string Category
		{
			get { return fCategory; }
		}

		public MenuItem MenuItem
		{
			get { return fMenuItem; }
		}
	}
}
