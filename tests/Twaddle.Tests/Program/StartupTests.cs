using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Twaddle.Common.UI;
using Twaddle.Interface;
using Twaddle.Tests.Support;
using Twaddle.UI;
using Twaddle.UI.Controls;
using Xunit;
using static Twaddle.Tests.Configuration.SettingsForm;

namespace Twaddle.Tests.Program
{
	[Collection("Program")]
	public class StartupTests
	{
		private ProgramFixture fProgram;

		public StartupTests(ProgramFixture program)
		{
			fProgram = program;
		}

		private static void Tap(Control control, int x, int y)
		{
			MouseEventArgs tap = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
			foreach (string name in new[] { "OnMouseDown", "OnMouseUp" })
			{
				typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { tap });
			}
		}

		/// <summary>
		/// The window a control's window sits in, as Mono's windowing layer keeps it.
		/// </summary>
		private static IntPtr WindowParent(Control control)
		{
			return (IntPtr)typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI")
				.GetMethod("GetParent", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { control.Handle, false });
		}

		[Fact]
		public void FreshStartMakesTheDatabaseAndAsksForAnAccount()
		{
			Assert.True(File.Exists(fProgram.DatabaseFile));
			Assert.True(fProgram.FirstRun);
			Assert.Equal(0L, fProgram.StoredStatuses);
		}

		private static string SchemaVersion(int set)
		{
			Database.ExecuteNonQuery("update AppSettings set Value = @Value where Name = 'SchemaVersion'", new Database.QueryParameter("@Value", set, DbType.Int32));
			return Database.ExecuteScalar<string>("select group_concat(Value) from AppSettings where Name = 'SchemaVersion'");
		}

		/// <summary>
		/// A stored version behind the tables makes step 14's copy fail: the step is rolled back with
		/// the statuses it would have dropped, and the start stops there. A caller's connection stays
		/// open after a query on it.
		/// </summary>
		[Fact]
		public void AFailedUpgradeStepIsRolledBackAndStopsTheStart()
		{
			Database.ExecuteNonQuery("insert into Status (Id) values (-15)");
			try
			{
				Assert.Equal("14", SchemaVersion(14));
				Assert.ThrowsAny<DbException>(() => Database.Init());
				Assert.Equal("14", SchemaVersion(14));
				Assert.Equal(1L, Database.ExecuteScalar<long>("select count(*) from Status where Id = -15"));
			}
			finally
			{
				SchemaVersion(17);
				Database.ExecuteNonQuery("delete from Status where Id = -15");
			}

			using (IDbConnection con = Database.Connection())
			{
				Assert.Equal(1L, Database.ExecuteScalar<long>(con, false, "select count(*) from AppSettings where Name = 'SchemaVersion'"));
				Assert.Equal("17", Database.ExecuteScalar<string>(con, false, "select Value from AppSettings where Name = 'SchemaVersion'"));
			}
		}

		/// <summary>
		/// While another connection holds the database, the version cannot be read: the start stops
		/// instead of setting the file up again or retrying, and the file keeps its one version row.
		/// </summary>
		[Fact]
		public void InitOnALockedDatabaseStopsAndLeavesItAsItWas()
		{
			Task init;
			using (IDbConnection other = Database.Connection())
			{
				Database.ExecuteNonQuery(other, false, "BEGIN EXCLUSIVE TRANSACTION");
				try
				{
					init = Task.Run(new Action(Database.Init));
					Assert.True(((IAsyncResult)init).AsyncWaitHandle.WaitOne(30000), "Init is still retrying");
				}
				finally
				{
					Database.ExecuteNonQuery(other, false, "ROLLBACK");
				}
			}
			Assert.True(init.IsFaulted);
			Assert.Equal("17", SchemaVersion(17));
		}

		[Fact]
		public void SigningInVerifiesTheUser()
		{
			Assert.Equal(ProgramFixture.kUser, CurrentUserInfo.ScreenName);
			Assert.Equal(15001, CurrentUserInfo.Id);
		}

		/// <summary>
		/// The main form's icon bar holds a tile per form plug-in, ahead of post and settings;
		/// tapping each (the second row through the expander) shows its view and hides the others.
		/// The views' lists, hidden ones too, sit inside their views' windows and hand what other
		/// threads bring them to the UI thread.
		/// </summary>
		[Fact]
		public void EachFormPluginGetsATileThatSwitchesToItsViewWhoseListsTakeDataOnTheUIThread()
		{
			IconBar bar = Find<IconBar>(fProgram.Form, "ucIconBar");
			List<IFormControl> views = new List<IFormControl>();
			for (int i = 0; i < bar.CountItems(); i++)
			{
				RelatedIconBarItem<IFormControl> item = bar.ItemAt(i) as RelatedIconBarItem<IFormControl>;
				if (item != null)
				{
					views.Add(item.Tag);
				}
			}
			List<string> names = views.ConvertAll(v => v.DisplayName);
			names.Sort();
			Assert.Equal(new[] { "@Replies", "Friends", "Received DMs", "Retweets to me", "Timeline", "Your Tweets" }, names);
			Assert.All(views, view => Assert.All(view.UserControl.Controls.OfType<StatusListBox>(), list =>
			{
				Assert.True(list.InvokeRequired);
				Assert.Equal(view.UserControl.Handle, WindowParent(list));
			}));

			Size tile = bar.ItemAt(0).RequiredSize(bar, null, bar.ClientRectangle);
			int columns = (bar.Width - bar.ExpanderImage.Width) / tile.Width;
			fProgram.Form.Invoke(new MethodInvoker(() => Tap(bar, bar.Width - 1, 1)));
			for (int i = views.Count - 1; i >= 0; i--)
			{
				fProgram.Form.Invoke(new MethodInvoker(() => Tap(bar, (i % columns) * tile.Width + 1, (i / columns) * tile.Height + 1)));
				Assert.Equal(views.ConvertAll(v => v == views[i]), views.ConvertAll(v => v.UserControl.Visible));
			}
		}
	}
}
