/*
 * Gathers the application's install path, plugin path and version, and the key names and default
 * values of every setting read through AppSettings. Application works these out once, in its
 * static constructor, the first time any of its fields is used. Settings groups each key string
 * with a matching Default constant. The per-plugin keys are built from the plugin's Id, and
 * ScrollSpeedModifier turns the scroll speed setting into a multiplier.
 */
using System.Reflection;
using ScrollSpeedSettings = Twaddle.Constants.Settings.Client.ScrollSpeedSettings;

namespace Twaddle.UI
{
	public static class Constants
	{
		public static class Application
		{
			static Application()
			{
				Assembly assembly = Assembly.GetExecutingAssembly();
				AssemblyName assemblyName = assembly.GetName();
				
				// CodeBase is a URI, so LocalPath turns it into a file system path before the
				// directory part is taken.
				Path = System.IO.Path.GetDirectoryName(new System.Uri(assemblyName.CodeBase).LocalPath);
				// Plugins are looked for in a "Plugins" folder directly below the install
				// directory.
				PluginPath = System.IO.Path.Combine(Path, "Plugins");
				Version = assemblyName.Version;
			}
			
			public static readonly string Path;
			public static readonly System.Version Version;
			public static readonly string PluginPath;
		}

		public static class Settings
		{
			public static class Client
			{
                /// <summary>
                /// The key and the default come from the shared Twaddle.Constants, so this assembly
                /// and that code read the same stored setting.
                /// </summary>
                public const string StatusesToDisplay = Twaddle.Constants.StatusToDisplay;
                public const int StatusesToDisplayDefault = Twaddle.Constants.Default.StatusToDisplay;

                public const string ScaleImages = "ScaleImages";
                public const bool ScaleImagesDefault = true;

				public const string PostDelay = "PostDelay";
				public const int PostDelayDefault = 10;

				public const string ShowExitMenuItem = "ShowExitMenuItem";
				public const bool ShowExitMenuItemDefault = true;

				public const string ScrollSpeed = "ScrollSpeed";
				public const ScrollSpeedSettings ScrollSpeedDefault = ScrollSpeedSettings.Medium;

				/// <summary>
				/// Medium is the 1.0 baseline and the other settings scale it, so Fast gives 1.5
				/// and VerySlow 0.25. A value not listed in the switch falls through and returns
				/// 0.0.
				/// </summary>
				public static float ScrollSpeedModifier(ScrollSpeedSettings setting)
				{
					float modifier = 0.0f;

					switch(setting)
					{
						case ScrollSpeedSettings.VerySlow:
						{
							modifier = 0.25f;
							break;
						}
						case ScrollSpeedSettings.Slow:
						{
							modifier = 0.5f;
							break;
						}
						case ScrollSpeedSettings.Medium:
						{
							modifier = 1.0f;
							break;
						}
						case ScrollSpeedSettings.Fast:
						{
							modifier = 1.5f;
							break;
						}
						case ScrollSpeedSettings.VeryFast:
						{
							modifier = 2.0f;
							break;
						}
					}

					return modifier;
				}

				/// <summary>
				/// The stored key is "NoDataWhenRoaming", not the constant's name. Renaming the
				/// constant is harmless, but changing the string would stop saved values being
				/// found.
				/// </summary>
				public const string DoNotUseDataWhenRoaming = "NoDataWhenRoaming";
				public const bool DoNotUseDataWhenRoamingDefault = false;
			}

			public static class Plugins
			{
				/// <summary>
				/// The key is "PluginEnable_" followed by the plugin's Id, so each plugin gets its
				/// own enable setting.
				/// </summary>
				public static string EnableKey(Utilities.Plugin plugin)
				{
					return string.Format("PluginEnable_{0}", plugin.Id);
				}

				public static class Task
				{
					public static string IntervalKey(Utilities.Plugin plugin)
					{
						return string.Format("PluginInterval_{0}", plugin.Id);
					}
				}

				public static class MenuItem
				{
					//                                               PluginId
					private const string kLocationKey = "PluginMenuLocation_{0}";

					/// <summary>
					/// Both overloads format the same pattern, so a menu plugin and its
					/// Utilities.Plugin record share one setting whenever their Ids match.
					/// </summary>
					public static string LocationKey(Interface.IMenuPlugin plugin)
					{
						return string.Format(kLocationKey, plugin.Id);
					}

					public static string LocationKey(Utilities.Plugin plugin)
					{
						return string.Format(kLocationKey, plugin.Id);
					}

					public static bool ShowForLocation(Twaddle.Interface.IMenuPlugin plugin, Twaddle.Interface.MenuLocation location)
					{
						// MenuLocation is treated as a set of flags. The stored value, or the
						// plugin's default if nothing is stored, is ANDed with the asked-for
						// location, and any shared bit means the item is shown.
						return (AppSettings.Get<Twaddle.Interface.MenuLocation>(LocationKey(plugin), plugin.DefaultLocation) & location) != (Twaddle.Interface.MenuLocation)0;
					}
				}
			}

			public static class Account
			{
				/// <summary>
				/// Startup treats an empty AuthToken as a first run and opens the settings dialog.
				/// </summary>
				public const string AuthToken = "AuthToken";
				public const string AuthSecret = "AuthSecret";
			}

			public static class Notification
			{
				public const string MentionVibrate = "MentionVibrate";
                public const bool MentionVibrateDefault = true;
                
                public const string MentionPopup = "MentionPopup";
                public const bool MentionPopupDefault = true;

				public const string MentionNoPopupOnActive = "MentionNoPopupOnActive";
                public const bool MentionNoPopupOnActiveDefault = true;

				public const string FriendsTimeLineVibrate = "FriendsTimeLineVibrate";
                public const bool FriendsTimeLineVibrateDefault = true;

                public const string FriendsTimeLinePopUp = "FriendsTimeLinePopUp";
                public const bool FriendsTimeLinePopupDefault = true;

                public const string FriendsTimeLineNoPopupOnActive = "FriendsTimeLineNoPopupOnActive";
				public const bool FriendsTimeLineNoPopupOnActiveDefault = true;

                public const string ReceivedDirectMessageVibrate = "ReceivedDirectMessageVibrate";
                public const bool ReceivedDirectMessageVibrateDefault = true;

                public const string ReceivedDirectMessagePopUp = "ReceivedDirectMessagePopUp";
                public const bool ReceivedDirectMessagePopupDefault = true;

				public const string ReceivedDirectMessageNoPopupOnActive = "ReceivedDirectMessageNoPopupOnActive";
				public const bool ReceivedDirectMessageNoPopupOnActiveDefault = true;

			}

			public static class Refresh
			{
				public const string FriendsTimeline = "RefreshFriendsTimeline";
				public const int FriendsTimelineDefault = 10;

				public const string Friends = "RefreshFriends";
				public const int FriendsDefault = 10;

				public const string Mentions = "RefreshMentions";
				public const int MentionsDefault = 10;

				public const string ReceivedDMs = "RefreshReceivedDMs";
				public const int ReceivedDMsDefault = 10;

				public const string YourPosts = "RefreshYourPosts";
				public const int YourPostsDefault = 10;

				public const string SentDMs = "RefreshSentDMs";
				public const int SentDMsDefault = 10;
			}

			public static class Tag
			{
				public const string GeoTag = "GeoTag";
				/// <summary>
				/// Geotagging stays off unless the user turns it on.
				/// </summary>
				public const bool GeoTagDefault = false;
			}
		}
	}
}
