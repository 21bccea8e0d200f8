using System.ComponentModel;
using System.Windows.Forms;

using OpenNETCF.Drawing;

using Twaddle.Interface;
using Twaddle.UI.Utilities;

namespace Twaddle.UI.Controls.Settings
{
	/// <summary>
	/// This user control wraps the IPluginConfiguration instance and gives the user
	/// the ability to choose where the menu item is positioned.
	/// </summary>
	public class MenuConfigurationWrapper : UserControl, IPluginConfiguration
	{
		/// <summary>
		/// This control sits on the Context menu.
		/// </summary>
		private const int kMenuIndexContext = 0;

		/// <summary>
		/// This control sits on the Soft Key menu.
		/// </summary>
		private const int kMenuIndexSoftKey = 1;

		/// <summary>
		/// This control sits on both the Context and Soft Key menus.
		/// </summary>
		private const int kMenuIndexBoth = 2;

		#region Constructor

		/// <summary>
		/// Initializes the control.
		/// </summary>
		/// <param name="info">The plugin we wish to configure</param>
		/// <param name="inner">The plugin specific configuration UI</param>
		/// <param name="settings"></param>
		public MenuConfigurationWrapper(Plugin info, IMenuPlugin plugin, IPluginConfiguration inner, IAppSettings settings)
		{
			fPlugin = info;
			fInner = inner;
			
			// A null inner configuration is replaced with a no-op, so Interface and Save can use
			// it unconditionally.
			if (fInner == null)
				fInner = new NopPluginConfiguration();
			
			// This must run before cbLocation and pnlContainer are used below.
			InitializeComponent();

			// The read uses the key built from the IMenuPlugin, while Save uses the one built from
			// the Plugin info. Both must produce the same key for the choice to round-trip.
			MenuLocation location = settings.Get<MenuLocation>(Constants.Settings.Plugins.MenuItem.LocationKey(plugin), plugin.DefaultLocation);

			// A value outside these three leaves SelectedIndex at -1.
			if (location == MenuLocation.Context)
				cbLocation.SelectedIndex = kMenuIndexContext;

			if (location == MenuLocation.SoftKey)
				cbLocation.SelectedIndex = kMenuIndexSoftKey;

			if (location == MenuLocation.Both)
				cbLocation.SelectedIndex = kMenuIndexBoth;

			// The plugin's own settings UI fills the panel below the location combo.
			pnlContainer.Controls.Add(fInner.Interface);
			fInner.Interface.Dock = DockStyle.Fill;
			fInner.ValidConfigurationChanged += InnerValidConfigurationChanged;
		}

		/// <summary>
		/// Passes a change in the inner configuration's validity on as this wrapper's own.
		/// </summary>
		private void InnerValidConfigurationChanged(IPluginConfiguration config, bool isValid)
		{
			if (ValidConfigurationChanged != null)
				ValidConfigurationChanged(this, IsValidConfiguration());
		}

		#endregion

		#region IPluginConfigration Members

		public event IPluginConfigurationHandlers.ValidConfigurationChangedHander ValidConfigurationChanged;

		public void Save(IAppSettings settings)
		{
			MenuLocation location = default(MenuLocation);

			// An index of -1 matches no case and stores default(MenuLocation), the enum's zero
			// value.
			switch (cbLocation.SelectedIndex)
			{
				case kMenuIndexContext:
					{
						location = MenuLocation.Context;
						break;
					}

				case kMenuIndexSoftKey:
					{
						location = MenuLocation.SoftKey;
						break;
					}

				case kMenuIndexBoth:
					{
						location = MenuLocation.Both;
						break;
					}
			}

			// The location is stored as an int, while the constructor reads it back as
			// MenuLocation.
			settings.Set<int>(Constants.Settings.Plugins.MenuItem.LocationKey(fPlugin), (int)location);

			// The location is written before the inner configuration saves its own values.
			fInner.Save( settings );
		}

		public bool IsValidConfiguration()
		{
			// Any location is valid, so the inner configuration decides.
			return fInner.IsValidConfiguration();
		}

		public UserControl Interface
		{
			get { return this; }
		}

		#endregion

		#region Dispose & Layout

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.lblLocation = new System.Windows.Forms.Label();
			this.cbLocation = new System.Windows.Forms.ComboBox();
			this.pnlContainer = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// lblLocation
			// 
			this.lblLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lblLocation.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblLocation.Location = new System.Drawing.Point(4, 4);
			this.lblLocation.Name = "lblLocation";
			this.lblLocation.Size = new System.Drawing.Size(100, 20);
			this.lblLocation.Text = "Location";
			// 
			// cbLocation
			// 
			this.cbLocation.Items.Add("Context");
			this.cbLocation.Items.Add("Soft Key");
			this.cbLocation.Items.Add("Both");
			this.cbLocation.Location = new System.Drawing.Point(110, 4);
			this.cbLocation.Name = "cbLocation";
			this.cbLocation.Size = new System.Drawing.Size(127, 22);
			this.cbLocation.TabIndex = 1;
			// 
			// pnlContainer
			// 
			this.pnlContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlContainer.BackColor = System.Drawing.SystemColors.ControlLight;
			this.pnlContainer.Location = new System.Drawing.Point(0, 27);
			this.pnlContainer.Name = "pnlContainer";
			this.pnlContainer.Size = new System.Drawing.Size(240, 241);
			// 
			// MenuConfigurationWrapper
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.Controls.Add(this.pnlContainer);
			this.Controls.Add(this.cbLocation);
			this.Controls.Add(this.lblLocation);
			this.Name = "MenuConfigurationWrapper";
			this.Size = new System.Drawing.Size(240, 268);
			this.ResumeLayout(false);

		}

		#endregion

		#region Fields

		// Holds a reference to the Plugin instance
		private Plugin fPlugin;

		// Holds a reference to the plugin configuration instance to
		// enable chaining of this method and its owner.
		private IPluginConfiguration fInner;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox cbLocation;
		private System.Windows.Forms.Panel pnlContainer;
		private Label lblLocation;
		
		#endregion
	}
}
