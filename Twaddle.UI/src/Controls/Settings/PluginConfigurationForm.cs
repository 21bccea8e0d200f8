/*
 * Dialog that hosts a plugin's configuration control in a filling panel and lets the user save or
 * cancel. The configuration's validity event enables or disables Save. Save writes the
 * configuration into the given settings before closing with OK, and Cancel closes with Cancel
 * without saving.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Twaddle.Interface;

namespace Twaddle.UI.Controls.Settings
{
	public class PluginConfigurationForm : BaseForm
	{
		private System.ComponentModel.IContainer components;
		private IPluginConfiguration fConfiguration;
		private IAppSettings fSettings;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.miSave = new System.Windows.Forms.MenuItem();
			this.miCancel = new System.Windows.Forms.MenuItem();
			this.pnlContainer = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.miSave);
			this.mainMenu1.MenuItems.Add(this.miCancel);
			// 
			// miSave
			// 
			this.miSave.Text = "Save";
			// 
			// miCancel
			// 
			this.miCancel.Text = "Cancel";
			// 
			// pnlContainer
			// 
			this.pnlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlContainer.Location = new System.Drawing.Point(0, 0);
			this.pnlContainer.Name = "pnlContainer";
			this.pnlContainer.Size = new System.Drawing.Size(240, 268);
			// 
			// PluginConfigurationForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.pnlContainer);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "PluginConfigurationForm";
			this.ResumeLayout(false);

		}

		#endregion
		
		private MainMenu mainMenu1;
		private MenuItem miSave;
		private MenuItem miCancel;
		private Panel pnlContainer;

		/// <summary>
		/// InitializeComponent must run first because the panel and menu items are created there;
		/// the configuration's Interface control is then docked to fill the panel so it resizes
		/// with the form.
		/// </summary>
		public PluginConfigurationForm(IPlugin plugin, IPluginConfiguration configuration, IAppSettings settings)
		{
			InitializeComponent();
			fConfiguration = configuration;
			fSettings = settings;
			this.Text = string.Format("{0} - Configuration", plugin.Name);
			fConfiguration.ValidConfigurationChanged += ValidConfigurationChanged;
			fConfiguration.Interface.Dock = DockStyle.Fill;
			pnlContainer.Controls.Add(fConfiguration.Interface);

			miSave.Enabled = true; // initially the config is valid as its the previous settings
			miSave.Click += SaveClicked;
			miCancel.Click += CancelClicked;
		}

		private void CancelClicked(object sender, EventArgs e)
		{
			this.Result = DialogResult.Cancel;
			this.Close();
		}

		private void SaveClicked(object sender, EventArgs e)
		{
			fConfiguration.Save(fSettings);
			this.Result = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// May be raised from another thread, so the call re-enters itself on the form's thread
		/// through Invoke before touching the menu item.
		/// </summary>
		public void ValidConfigurationChanged(IPluginConfiguration config, bool isValid)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new AnonymousDelegate(() => { this.ValidConfigurationChanged(config, isValid); }));
				return;
			}
			miSave.Enabled = isValid;
		}
	}
}
