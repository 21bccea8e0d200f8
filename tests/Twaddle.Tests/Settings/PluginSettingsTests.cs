/*
 * Checks that plug-in settings chosen in the settings form and in plug-in configuration forms are
 * stored, read back and acted on by the periodic updater. Plug-ins are looked up by the ids below
 * and built fresh in each test, while the settings object is the fixture's shared one. The
 * updater's private task list is reached by reflection, so a test can clear it and register tasks
 * again as a new start would.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Twaddle.Interface;
using Twaddle.Tests.Support;
using Twaddle.UI;
using Twaddle.UI.Controls.Settings;
using Twaddle.UI.PeriodicUpdater;
using Twaddle.UI.Utilities;
using Xunit;
using PluginInfo = Twaddle.UI.Utilities.Plugin;
using static Twaddle.Tests.Configuration.SettingsForm;

namespace Twaddle.Tests.Configuration
{
	[Collection("Program")]
	public class PluginSettingsTests : IDisposable
	{
		private const string kFriends = "Twaddle.Plugin.Basic.FriendsTask";
		private const string kMentions = "Twaddle.Plugin.Basic.MentionsTask";
		private const string kHome = "Twaddle.Plugin.Basic.HomeTimelineTask";
		private const string kNotification = "Twaddle.Plugin.Basic.UserNotificationEventResponder";

		/// <summary>
		/// Resolved from the fixture, so it is the same settings object that the running program
		/// and the other tests in the collection read.
		/// </summary>
		private IAppSettings fSettings;

		public PluginSettingsTests(ProgramFixture program)
		{
			fSettings = program.Resolver.Resolve<IAppSettings>();
		}

		/// <summary>
		/// Re-enables the Friends task that the first test turns off, and saves so the stored value
		/// matches.
		/// </summary>
		public void Dispose()
		{
			fSettings.Set(UI.Constants.Settings.Plugins.EnableKey(Plugins.Info<ITaskPlugin>(kFriends)), true);
			fSettings.Save();
		}

		[Fact]
		public void PeriodicUpdaterRunsTheEnabledTasksAtTheirIntervalsAndAChangeReschedules()
		{
			using (UI.Settings form = new UI.Settings(false))
			{
				Row<CheckBox>(form, kFriends).Checked = false;
				Click(form, "Save");
			}
			Configure(kMentions, 45, "Save");
			// The enable flag is kept under the plug-in id with a PluginEnable_ prefix and is
			// written as the text False.
			Assert.Equal("False", Stored("PluginEnable_" + kFriends));

			// As the next start registers them, without the tasks of this start.
			lock (Tasks)
				Tasks.Clear();
			// Registration reads the settings just saved, so the disabled task is left out and the
			// home task falls back to its plug-in's DefaultInterval.
			Manager.RegisterTasks();
			try
			{
				Assert.Null(Registered(kFriends));
				Assert.Equal(45, Registered(kMentions).Interval);
				Assert.Equal(Plugins.Info<ITaskPlugin>(kHome).CreateInstance<ITaskPlugin>().DefaultInterval, Registered(kHome).Interval);

				// Saving a new interval reschedules the registered task in place: at 7, NextUpdate
				// lands between 6 and 7 minutes from now.
				Configure(kMentions, 7, "Save");
				AsyncTask mentions = Registered(kMentions);
				Assert.Equal(7, mentions.Interval);
				Assert.InRange(mentions.NextUpdate, DateTime.Now.AddMinutes(6), DateTime.Now.AddMinutes(7));

				// Cancel leaves the updater alone, so the interval stays at 7 rather than 9.
				Configure(kMentions, 9, "Cancel");
				Assert.Equal(7, Registered(kMentions).Interval);
			}
			finally
			{
				// The registered tasks at interval 0 (never due), so none fires in the background
				// during the tests that follow.
				foreach (PluginInfo info in PluginFinder.Plugins<ITaskPlugin>())
				{
					fSettings.Set(UI.Constants.Settings.Plugins.Task.IntervalKey(info), 0);
				}
			}
		}

		[Fact]
		public void AMenuPluginsLocationSurvivesARestart()
		{
			PluginInfo info = PluginFinder.Plugins<IMenuPlugin>().First();
			IMenuPlugin plugin = info.CreateInstance<IMenuPlugin>();
			MenuConfigurationWrapper configuration = (MenuConfigurationWrapper)new MenuPluginControlBuilder().Configuration(info, plugin, fSettings);
			using (PluginConfigurationForm form = new PluginConfigurationForm(plugin, configuration, fSettings))
			{
				// After index 1 is picked and the settings are saved and reloaded, the plug-in
				// shows on the soft key and not in the context menu.
				Find<ComboBox>(configuration, "cbLocation").SelectedIndex = 1;
				Click(form, "Save");
			}
			// Save then Load round-trips the settings through storage, as a restart would.
			fSettings.Save();
			fSettings.Load();

			Assert.True(UI.Constants.Settings.Plugins.MenuItem.ShowForLocation(plugin, MenuLocation.SoftKey));
			Assert.False(UI.Constants.Settings.Plugins.MenuItem.ShowForLocation(plugin, MenuLocation.Context));
			// Puts the location back to the plug-in's default for the tests that follow.
			fSettings.Set(UI.Constants.Settings.Plugins.MenuItem.LocationKey(info), (int)plugin.DefaultLocation);
		}

		/// <summary>
		/// A plug-in's own page, which tells when its settings turn valid or invalid.
		/// </summary>
		private class OwnPage : UserControl, IPluginConfiguration
		{
			/// <summary>
			/// Starts valid, so a fresh page leaves Save enabled.
			/// </summary>
			private bool fValid = true;

			public event IPluginConfigurationHandlers.ValidConfigurationChangedHander ValidConfigurationChanged;

			/// <summary>
			/// Raising ValidConfigurationChanged is how the wrapper and its form learn to turn Save
			/// off or on.
			/// </summary>
			public void Turn(bool valid)
			{
				fValid = valid;
				if (ValidConfigurationChanged != null)
					ValidConfigurationChanged(this, valid);
			}

			public void Save(IAppSettings settings)
			{
			}

			public bool IsValidConfiguration()
			{
				return fValid;
			}

			public UserControl Interface
			{
				get { return this; }
			}
		}

		/// <summary>
		/// Wrapped as the Menus and Tasks pages wrap it, an own page that turns invalid makes its
		/// configuration invalid and disables Save; valid again, Save comes back.
		/// </summary>
		[Fact]
		public void AnInvalidOwnPageDisablesSaveOnTheMenuAndTaskPages()
		{
			PluginInfo menu = PluginFinder.Plugins<IMenuPlugin>().First();
			PluginInfo task = Plugins.Info<ITaskPlugin>(kMentions);
			IMenuPlugin menuPlugin = menu.CreateInstance<IMenuPlugin>();
			ITaskPlugin taskPlugin = task.CreateInstance<ITaskPlugin>();
			IPlugin[] plugins = { menuPlugin, taskPlugin };
			OwnPage[] pages = { new OwnPage(), new OwnPage() };
			// Index 0 is the menu case and index 1 the task case, matching the plugins and pages
			// arrays.
			IPluginConfiguration[] wrapped = {
				new MenuConfigurationWrapper(menu, menuPlugin, pages[0], fSettings),
				new TaskConfigurationWrapper(task, taskPlugin, pages[1], fSettings) };
			for (int i = 0; i < pages.Length; ++i)
			{
				using (PluginConfigurationForm form = new PluginConfigurationForm(plugins[i], wrapped[i], fSettings))
				{
					MenuItem save = form.Menu.MenuItems.Cast<MenuItem>().First(item => item.Text == "Save");
					pages[i].Turn(false);
					// The wrapper takes its validity from the own page it holds.
					Assert.False(wrapped[i].IsValidConfiguration());
					Assert.False(save.Enabled);
					pages[i].Turn(true);
					Assert.True(save.Enabled);
				}
			}
		}

		[Fact]
		public void TheEventsPageOpensTheNotificationPluginsOwnPage()
		{
			using (UI.Settings form = new UI.Settings(false))
			{
				// Only plug-ins with a page of their own get a "..." button: the notification
				// responder has one and the avatar downloader has none.
				Assert.NotNull(Row<Button>(form, kNotification));
				Assert.Null(Row<Button>(form, "Twaddle.Plugin.Basic.AvatarDownloaderEventResponder"));
			}

			// A missing setting reads as true, so the toggle below flips the effective value.
			bool vibrate = fSettings.Get<bool>("UserNotification_Mention_Vibrate", true);
			IEventResponderPlugin plugin = Plugins.Info<IEventResponderPlugin>(kNotification).CreateInstance<IEventResponderPlugin>();
			IPluginConfiguration configuration = plugin.Configuration(fSettings);
			using (PluginConfigurationForm form = new PluginConfigurationForm(plugin, configuration, fSettings))
			{
				Find<CheckBox>(configuration.Interface, "cbMentionVibrate").Checked = !vibrate;
				Click(form, "Save");
			}
			Assert.Equal(!vibrate, fSettings.Get<bool>("UserNotification_Mention_Vibrate", true));
		}

		/// <summary>
		/// The enable box or the "..." button of a plug-in on its settings page.
		/// </summary>
		private static T Row<T>(Control root, string id) where T : Control
		{
			// Searches depth-first in control order and tests each control before its children.
			// The first match wins, and null comes back when nothing matches.
			foreach (Control control in root.Controls)
			{
				// A row is recognised by the PluginInfo in its Tag, compared by Id.
				PluginInfo info = control.Tag as PluginInfo;
				if (control is T && info != null && info.Id == id)
					return (T)control;
				T found = Row<T>(control, id);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// The task's own page, as its "..." button on the Tasks page opens it.
		/// </summary>
		private void Configure(string id, int interval, string button)
		{
			PluginInfo info = Plugins.Info<ITaskPlugin>(id);
			ITaskPlugin plugin = info.CreateInstance<ITaskPlugin>();
			IPluginConfiguration configuration = new TaskPluginControlBuilder().Configuration(info, plugin, fSettings);
			using (PluginConfigurationForm form = new PluginConfigurationForm(plugin, configuration, fSettings))
			{
				Find<NumericUpDown>(configuration.Interface, "nudRefreshInterval").Value = interval;
				Click(form, button);
			}
		}

		private static IList Tasks
		{
			// The field holds a reference type, so this is the updater's own list, and clearing it
			// empties its schedule.
			get { return (IList)typeof(Manager).GetField("fTasks", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
		}

		private static AsyncTask Registered(string id)
		{
			// A task is named by its plug-in's interval key. Null means the task was not
			// registered.
			return Tasks.Cast<AsyncTask>().FirstOrDefault(t => t.Name == UI.Constants.Settings.Plugins.Task.IntervalKey(Plugins.Info<ITaskPlugin>(id)));
		}
	}
}
