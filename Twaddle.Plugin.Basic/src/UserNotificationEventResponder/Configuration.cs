/*
 * Settings control for timeline, mention and direct message notifications, each with popup,
 * even-if-active and vibrate choices. The constructor loads every box from the app settings, and
 * Save writes all nine values back to the settings it is given. CheckStateChanged enables each
 * even-if-active box only while its popup box is checked. The configuration always reports itself
 * as valid.
 */
using System;
using System.Windows.Forms;
using Twaddle.Interface;

namespace Twaddle.Plugin.Basic.UserNotificationEventResponder
{
	public partial class Configuration : UserControl, IPluginConfiguration
	{
		#region Event Handlers
		public event IPluginConfigurationHandlers.ValidConfigurationChangedHander ValidConfigurationChanged;
		#endregion

		#region Declarations
		private IAppSettings fAppSettings;
		#endregion

		#region Properties and Methods
		public UserControl Interface
		{
			get { return this; }
		}

		public Configuration(IAppSettings appSettings)
		{
			InitializeComponent();

			fAppSettings = appSettings;

			// The handlers are attached before the boxes are loaded, so setting Checked below may
			// already fire them.
			cbTimelinePopup.CheckStateChanged += new EventHandler(CheckStateChanged);
			cbMentionPopup.CheckStateChanged += new EventHandler(CheckStateChanged);
			cbMessagePopup.CheckStateChanged += new EventHandler(CheckStateChanged);

			cbTimelinePopup.Checked = appSettings.Get<bool>(Constants.TimelinePopup, Constants.TimelinePopupDefault);
			cbTimelineEvenOnActive.Checked = appSettings.Get<bool>(Constants.TimelinePopupActive, Constants.TimelinePopupActiveDefault);
			cbTimelineVibrate.Checked = appSettings.Get<bool>(Constants.TimelineVibrate, Constants.TimelineVibrateDefault);

			cbMentionPopup.Checked = appSettings.Get<bool>(Constants.MentionPopup, Constants.MentionPopupDefault);
			cbMentionEvenOnActive.Checked = appSettings.Get<bool>(Constants.MentionPopupActive, Constants.MentionPopupActiveDefault);
			cbMentionVibrate.Checked = appSettings.Get<bool>(Constants.MentionVibrate, Constants.MentionVibrateDefault);

			cbMessagePopup.Checked = appSettings.Get<bool>(Constants.MessagePopup, Constants.MessagePopupDefault);
			cbMessageEvenIfActive.Checked = appSettings.Get<bool>(Constants.MessagePopupActive, Constants.MessagePopupActiveDefault);
			cbMessageVibrate.Checked = appSettings.Get<bool>(Constants.MessageVibrate, Constants.MessageVibrateDefault);

			// Called once by hand because a popup box loaded as false fires no change event, which
			// would leave its even-if-active box enabled.
			CheckStateChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Writes to the settings passed in, not to the instance given to the constructor. The
		/// even-if-active values are saved even while their boxes are disabled.
		/// </summary>
		public void Save(IAppSettings settings)
		{
			settings.Set<bool>(Constants.TimelinePopup, cbTimelinePopup.Checked);
			settings.Set<bool>(Constants.TimelinePopupActive, cbTimelineEvenOnActive.Checked);
			settings.Set<bool>(Constants.TimelineVibrate, cbTimelineVibrate.Checked);
			settings.Set<bool>(Constants.MentionPopup, cbMentionPopup.Checked);
			settings.Set<bool>(Constants.MentionPopupActive, cbMentionEvenOnActive.Checked);
			settings.Set<bool>(Constants.MentionVibrate, cbMentionVibrate.Checked);
			settings.Set<bool>(Constants.MessagePopup, cbMessagePopup.Checked);
			settings.Set<bool>(Constants.MessagePopupActive, cbMessageEvenIfActive.Checked);
			settings.Set<bool>(Constants.MessageVibrate, cbMessageVibrate.Checked);
		}

		public bool IsValidConfiguration()
		{
			return true;
		}
		#endregion

		/// <summary>
		/// Only the popup boxes control enabling. A disabled even-if-active box keeps whatever
		/// checked state it had.
		/// </summary>
		private void CheckStateChanged(object sender, EventArgs e)
		{
			cbTimelineEvenOnActive.Enabled = cbTimelinePopup.Checked;
			cbMentionEvenOnActive.Enabled = cbMentionPopup.Checked;
			cbMessageEvenIfActive.Enabled = cbMessagePopup.Checked;
		}
	}
}
