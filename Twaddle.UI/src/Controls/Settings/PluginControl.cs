using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Twaddle.Interface;
using Twaddle.UI.Utilities;

namespace Twaddle.UI.Controls.Settings
{
	/// <summary>
	/// Settings page for one kind of plugin: a check box per plugin found, ticked when enabled.
	/// With a builder, or where the plugin has a configuration of its own, each plugin also gets a
	/// button that opens its configuration.
	/// </summary>
	internal class PluginControl<TPlugin> : UserControl
		where TPlugin : IPlugin
	{
		private const int kRowHeight = 24;
		private const int kButtonWidth = 30;

		private IAppSettings fSettings;
		private IPluginControlBuilder<TPlugin> fBuilder;
		private List<CheckBox> fEnable = new List<CheckBox>();
		private Label lblTitle;

		public PluginControl(IAppSettings settings, string title)
			: this(settings, title, null)
		{ }

		public PluginControl(IAppSettings settings, string title, IPluginControlBuilder<TPlugin> builder)
		{
			fSettings = settings;
			fBuilder = builder;

			InitializeComponent();
			lblTitle.Text = title;

			// One row per plugin below the title, e.g. the third plugin at y = 4 + 20 + 2 * 24.
			int y = lblTitle.Bottom;
			foreach (Plugin info in PluginFinder.Plugins<TPlugin>())
			{
				bool configurable = fBuilder != null || info.CreateInstance<TPlugin>().Configuration(fSettings) != null;
				CheckBox enable = new CheckBox();
				enable.Text = info.Name;
				enable.Tag = info;
				enable.Checked = fSettings.Get<bool>(Constants.Settings.Plugins.EnableKey(info), true);
				enable.Location = new Point(4, y);
				enable.Size = new Size(Width - 8 - (configurable ? kButtonWidth : 0), kRowHeight - 2);
				enable.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				Controls.Add(enable);
				fEnable.Add(enable);

				if (configurable)
				{
					Button configure = new Button();
					configure.Text = "...";
					configure.Tag = info;
					configure.Location = new Point(Width - 4 - kButtonWidth, y);
					configure.Size = new Size(kButtonWidth, kRowHeight - 2);
					configure.Anchor = AnchorStyles.Top | AnchorStyles.Right;
					configure.Click += new EventHandler(Configure_Click);
					Controls.Add(configure);
				}

				y += kRowHeight;
			}
		}

		/// <summary>
		/// Writes each enable flag into the settings; they are persisted by the settings' own Save.
		/// </summary>
		public void Save()
		{
			foreach (CheckBox enable in fEnable)
			{
				fSettings.Set<bool>(Constants.Settings.Plugins.EnableKey((Plugin)enable.Tag), enable.Checked);
			}
		}

		/// <summary>
		/// The configuration form writes straight into the settings when it is saved.
		/// </summary>
		private void Configure_Click(object sender, EventArgs e)
		{
			Plugin info = (Plugin)((Control)sender).Tag;
			TPlugin plugin = info.CreateInstance<TPlugin>();
			IPluginConfiguration configuration = (fBuilder != null) ? fBuilder.Configuration(info, plugin, fSettings) : plugin.Configuration(fSettings);

			using (PluginConfigurationForm form = new PluginConfigurationForm(plugin, configuration, fSettings))
			{
				form.ShowDialog();
			}
		}

		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lblTitle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblTitle.Location = new System.Drawing.Point(4, 4);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(232, 20);
			// 
			// PluginControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.Controls.Add(this.lblTitle);
			this.Name = "PluginControl";
			this.Size = new System.Drawing.Size(240, 268);
			this.ResumeLayout(false);
		}
	}
}
