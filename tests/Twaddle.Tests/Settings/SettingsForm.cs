using System.Data;
using System.Windows.Forms;
using Twaddle.UI;

namespace Twaddle.Tests.Configuration
{
	/// <summary>
	/// Drives the program's settings forms as a user does: finds a control by its designer name and
	/// clicks a soft key menu item by its text; reads what the AppSettings table holds.
	/// </summary>
	internal static class SettingsForm
	{
		public static T Find<T>(Control root, string name) where T : Control
		{
			return (T)root.Controls.Find(name, true)[0];
		}

		public static void Click(Form form, string text)
		{
			Click(form.Menu.MenuItems, text);
		}

		private static bool Click(Menu.MenuItemCollection items, string text)
		{
			foreach (MenuItem item in items)
			{
				if (item.Text == text)
				{
					item.PerformClick();
					return true;
				}
				if (Click(item.MenuItems, text))
				{
					return true;
				}
			}
			return false;
		}

		public static string Stored(string name)
		{
			return Database.ExecuteScalar<string>("select Value from AppSettings where Name = @Name",
				new Database.QueryParameter("@Name", name, DbType.String));
		}
	}
}
