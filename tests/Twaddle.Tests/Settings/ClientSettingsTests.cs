using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Twaddle.Common.UI;
using Twaddle.Tests.Support;
using Twaddle.UI;
using Twaddle.UI.Controls.Settings;
using Xunit;
using ScrollSpeedSettings = Twaddle.Constants.Settings.Client.ScrollSpeedSettings;
using static Twaddle.Tests.Configuration.SettingsForm;

namespace Twaddle.Tests.Configuration
{
	[Collection("Program")]
	public class ClientSettingsTests : IDisposable
	{
		private ProgramFixture fProgram;

		public ClientSettingsTests(ProgramFixture program)
		{
			fProgram = program;
		}

		/// <summary>
		/// Puts the client settings back to the program's defaults for the tests that follow.
		/// </summary>
		public void Dispose()
		{
			AppSettings.Set("StatusesToDisplay", 20);
			AppSettings.Set("ScaleImages", true);
			AppSettings.Set("PostDelay", 10);
			AppSettings.Set("ShowExitMenuItem", true);
			AppSettings.Set("ScrollSpeed", (int)ScrollSpeedSettings.Medium);
			AppSettings.Save();
		}

		[Fact]
		public void SaveStoresTheClientSettingsAndTheNextStartReadsThemBack()
		{
			List<string> changed = new List<string>();
			AppSettings.SettingsChangedHandler listener = (key, type, oldValue) => changed.Add(key);
			AppSettings.SettingsChanged += listener;
			using (UI.Settings form = new UI.Settings(false))
			{
				Find<NumericUpDown>(form, "nudStatusesToDisplay").Value = 37;
				Find<CheckBox>(form, "cbScaleImage").Checked = false;
				Find<NumericUpDown>(form, "nudDelayBeforePosting").Value = 4;
				Find<CheckBox>(form, "cbExitMenuItem").Checked = false;
				Find<ComboBox>(form, "ddlScrollSpeed").SelectedIndex = (int)ScrollSpeedSettings.Fast;
				Click(form, "Save");
			}
			AppSettings.SettingsChanged -= listener;

			// The main form rescales and rebuilds its menu on these two changes.
			Assert.Contains("ScaleImages", changed);
			Assert.Contains("ShowExitMenuItem", changed);
			Assert.Equal("37", Stored("StatusesToDisplay"));
			// The main window hands the chosen speed to its views' lists.
			Control[] lists = fProgram.Form.Controls.Find("ucTimeLine", true);
			Assert.NotEmpty(lists);
			Assert.All(lists, list => Assert.Equal(1.5f, ((StatusListBox)list).ScrollSpeedModifier));
			Assert.Equal("False", Stored("ShowExitMenuItem"));

			AppSettings.Load();
			Assert.Equal(37, AppSettings.Get<int>("StatusesToDisplay"));
			Assert.False(AppSettings.Get<bool>("ScaleImages"));
			Assert.Equal(4, AppSettings.Get<int>("PostDelay"));
			Assert.Equal(ScrollSpeedSettings.Fast, AppSettings.Get<ScrollSpeedSettings>("ScrollSpeed"));
			using (ClientSettings page = new ClientSettings())
			{
				Assert.Equal(37, Find<NumericUpDown>(page, "nudStatusesToDisplay").Value);
				Assert.False(Find<CheckBox>(page, "cbExitMenuItem").Checked);
				Assert.Equal((int)ScrollSpeedSettings.Fast, Find<ComboBox>(page, "ddlScrollSpeed").SelectedIndex);
			}
		}

		/// <summary>
		/// The start raises every stored setting once; a listener that sets a setting as it is
		/// told leaves the rest to reach every listener still.
		/// </summary>
		[Fact]
		public void InitialLoadRaisesEverySettingWhenAListenerSetsOne()
		{
			AppSettings.Save();
			List<string> raised = new List<string>();
			AppSettings.SettingsChangedHandler setter = (key, type, oldValue) => AppSettings.Set("PostDelay", AppSettings.Get<int>("PostDelay", 10));
			AppSettings.SettingsChangedHandler listener = (key, type, oldValue) => raised.Add(key);
			AppSettings.SettingsChanged += setter;
			AppSettings.SettingsChanged += listener;
			try
			{
				fProgram.Form.Invoke(new MethodInvoker(AppSettings.InitialLoad));
			}
			finally
			{
				AppSettings.SettingsChanged -= setter;
				AppSettings.SettingsChanged -= listener;
			}
			Assert.Equal(AppSettings.Keys(), raised);
		}

		[Fact]
		public void CancelKeepsTheOldValues()
		{
			AppSettings.Save();
			int statuses = AppSettings.Get<int>("StatusesToDisplay", 20);
			string stored = Stored("StatusesToDisplay");
			using (UI.Settings form = new UI.Settings(false))
			{
				Find<NumericUpDown>(form, "nudStatusesToDisplay").Value = statuses + 1;
				Find<CheckBox>(form, "cbExitMenuItem").Checked = false;
				Click(form, "Cancel");
			}

			Assert.Equal(statuses, AppSettings.Get<int>("StatusesToDisplay", 20));
			Assert.True(AppSettings.Get<bool>("ShowExitMenuItem", true));
			Assert.Equal(stored, Stored("StatusesToDisplay"));
		}

		/// <summary>
		/// A resize lays the panel out from a pool thread 200 ms later; by then the form may be gone.
		/// </summary>
		[Fact]
		public void AResizeLaidOutAfterTheFormIsCancelledLeavesTheFormAlone()
		{
			UI.Settings form = null;
			Plugins.OnUIThread(() =>
			{
				form = new UI.Settings(false);
				form.Show();
				Click(form, "Cancel");
			});
			typeof(UI.Settings).GetMethod("ResizeContainer", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null });
		}

		/// <summary>
		/// Here (no path mapping) the device's start-up link is a file in the working folder; the
		/// page shows whether it exists.
		/// </summary>
		[Fact]
		public void AutostartSaveCompletesAndTheBoxFollowsTheLink()
		{
			const string link = "\\Windows\\Startup\\Twaddle.lnk";
			File.Delete(link);
			using (UI.Settings form = new UI.Settings(false))
			{
				Find<CheckBox>(form, "cbAutoStart").Checked = true;
				Find<NumericUpDown>(form, "nudDelayBeforePosting").Value = 7;
				Click(form, "Save");
			}
			Assert.Equal("7", Stored("PostDelay"));
			Assert.Matches("^[0-9]+#/.*/Twaddle.exe$", File.ReadAllText(link).Trim());
			using (SystemSettings page = new SystemSettings())
			{
				Assert.True(Find<CheckBox>(page, "cbAutoStart").Checked);
			}

			using (UI.Settings form = new UI.Settings(false))
			{
				Find<CheckBox>(form, "cbAutoStart").Checked = false;
				Click(form, "Save");
			}
			Assert.False(File.Exists(link));
		}
	}
}
