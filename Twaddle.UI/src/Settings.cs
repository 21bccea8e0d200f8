using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using OpenNETCF.Drawing.Imaging;

using Microsoft.WindowsCE.Forms;

using Twaddle.Interface;
using Twaddle.UI.Controls;
using Twaddle.UI.Controls.Settings;
using Twaddle.UI.Utilities;

namespace Twaddle.UI
{
	public class Settings : BaseForm
	{
		private const string kControlTag = "UserControl";

		/// <summary>
		/// Initializes the menu code: add or remove Cancel->Settings items etc.
		/// </summary>
		public Settings(bool mustSave)
		{
			InitializeComponent();
			
			fSettings = MiniDI.Container.Resolver.Resolve<IAppSettings>();
			
			fTaskPlugin = new PluginControl<ITaskPlugin>(
				fSettings, 
				"Tasks",
				new TaskPluginControlBuilder());
			fFormPlugin = new PluginControl<IFormControlPlugin>(
				fSettings, 
				"Forms");
			fEventPlugin = new PluginControl<IEventResponderPlugin>(
				fSettings,
				"Events");
			fMenuPlugin = new PluginControl<IMenuPlugin>(
				fSettings,
				"Menus",
				new MenuPluginControlBuilder());
			fPostFormPlugin = new PluginControl<IPostFormControlPlugin>(
				fSettings,
				"Post Plugins");
			fMessageFormPlugin = new PluginControl<ISendMessageFormControlPlugin>(
				fSettings,
				"Direct Message Plugins");
			fPendingItemPlugin = new PluginControl<IPendingItemProcessorPlugin>(
				fSettings,
				"Pending Item Modifiers");

			// There is no point in having a cancel menu from the start
			// so remove the two menu items.
			miSettings.MenuItems.Remove(miSep);
			// Removing them here lets them be appended after the panel items below, keeping
			// Separator and Cancel last in the menu.
			miSettings.MenuItems.Remove(miCancel);

			// Add the plugin settings controls to the container
			fTaskPlugin.Dock = DockStyle.Fill;
			pnlContainer.Controls.Add(fTaskPlugin);

			fFormPlugin.Dock = DockStyle.Fill;
			pnlContainer.Controls.Add(fFormPlugin);

			fEventPlugin.Dock = DockStyle.Fill;
			pnlContainer.Controls.Add(fEventPlugin);

			fMenuPlugin.Dock = DockStyle.Fill;
			pnlContainer.Controls.Add(fMenuPlugin);

			fPostFormPlugin.Dock = DockStyle.Fill;
			pnlContainer.Controls.Add(fPostFormPlugin);

			fPendingItemPlugin.Dock = DockStyle.Fill;
			pnlContainer.Controls.Add(fPendingItemPlugin);

			fMessageFormPlugin.Dock = DockStyle.Fill;
			pnlContainer.Controls.Add(fMessageFormPlugin);

			// These two arrays pair by index: both must keep the same length and order, or a menu
			// item opens the wrong panel.
			string[] menuText = { "Account", "Client", "System", "Tasks", "Forms", "Events", "Menus", "Post Plugins", "Pending Item Modifiers", "Direct Message Plugins" };
			UserControl[] controls = { ucAccount, ucClientSettings, ucSystemSettings, fTaskPlugin, fFormPlugin, fEventPlugin, fMenuPlugin, fPostFormPlugin, fPendingItemPlugin, fMessageFormPlugin };

			// Add menu items for each user control.
			for (int i = 0; i < menuText.Length; ++i)
			{
				TaggedMenuItem item = new TaggedMenuItem(menuText[i]);
				// The tag is how MenuItemClick finds which control to show.
				item.SetTag<UserControl>(kControlTag, controls[i]);
				item.Click += MenuItemClick;
				miSettings.MenuItems.Add(item);

				// Every panel starts hidden; only the first is made visible after the loop.
				controls[i].Visible = false;
			}

			// We should have at least one item.
			fCurrentMenu = miSettings.MenuItems[0] as TaggedMenuItem;
			fCurrentControl = controls[0];
			fCurrentControl.Visible = true;

			// If we can cancel, add the items.
			if (mustSave == false)
			{
				miSettings.MenuItems.Add(miSep);
				miSettings.MenuItems.Add(miCancel);
			}

			miSave.Click += miSave_Click;
			miCancel.Click += miCancel_Click;

			// Keeps the panel clear of the soft input panel as it opens and closes; unhooked in
			// OnClosing.
			SIP.EnabledChanged += SIP_EnabledChanged;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.miSave = new System.Windows.Forms.MenuItem();
			this.miSettings = new System.Windows.Forms.MenuItem();
			this.miSep = new System.Windows.Forms.MenuItem();
			this.miCancel = new System.Windows.Forms.MenuItem();
			this.SIP = new Microsoft.WindowsCE.Forms.InputPanel();
			this.ucSystemSettings = new Twaddle.UI.Controls.Settings.SystemSettings();
			this.ucClientSettings = new Twaddle.UI.Controls.Settings.ClientSettings();
			this.ucAccount = new Twaddle.UI.Controls.Settings.Account();
			this.pnlContainer = new System.Windows.Forms.Panel();
			this.pnlContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.miSave);
			this.mainMenu1.MenuItems.Add(this.miSettings);
			// 
			// miSave
			// 
			this.miSave.Text = "Save";
			// 
			// miSettings
			// 
			this.miSettings.MenuItems.Add(this.miSep);
			this.miSettings.MenuItems.Add(this.miCancel);
			this.miSettings.Text = "Settings";
			// 
			// miSep
			// 
			this.miSep.Text = "-";
			// 
			// miCancel
			// 
			this.miCancel.Text = "Cancel";
			// 
			// ucSystemSettings
			// 
			this.ucSystemSettings.BackColor = System.Drawing.SystemColors.ControlLight;
			this.ucSystemSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ucSystemSettings.Location = new System.Drawing.Point(0, 0);
			this.ucSystemSettings.Name = "ucSystemSettings";
			this.ucSystemSettings.Size = new System.Drawing.Size(240, 268);
			this.ucSystemSettings.TabIndex = 3;
			this.ucSystemSettings.Visible = false;
			// 
			// ucClientSettings
			// 
			this.ucClientSettings.BackColor = System.Drawing.SystemColors.ControlLight;
			this.ucClientSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ucClientSettings.Location = new System.Drawing.Point(0, 0);
			this.ucClientSettings.Name = "ucClientSettings";
			this.ucClientSettings.Size = new System.Drawing.Size(240, 268);
			this.ucClientSettings.TabIndex = 1;
			this.ucClientSettings.Visible = false;
			// 
			// ucAccount
			// 
			this.ucAccount.BackColor = System.Drawing.SystemColors.ControlLight;
			this.ucAccount.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ucAccount.Location = new System.Drawing.Point(0, 0);
			this.ucAccount.Name = "ucAccount";
			this.ucAccount.Size = new System.Drawing.Size(240, 268);
			this.ucAccount.TabIndex = 0;
			// 
			// pnlContainer
			// 
			this.pnlContainer.Controls.Add(this.ucSystemSettings);
			this.pnlContainer.Controls.Add(this.ucClientSettings);
			this.pnlContainer.Controls.Add(this.ucAccount);
			this.pnlContainer.Location = new System.Drawing.Point(0, 0);
			this.pnlContainer.Name = "pnlContainer";
			this.pnlContainer.Size = new System.Drawing.Size(240, 268);
			// 
			// Settings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.pnlContainer);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "Settings";
			this.Text = "Twaddle: Settings";
			this.pnlContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Unhooks the handlers and disposes the input panel when closing.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClosing(CancelEventArgs e)
		{
			miCancel.Click -= miCancel_Click;
			SIP.EnabledChanged -= SIP_EnabledChanged;

			// Disposed here because OnClosing owns the input panel's lifetime.
			SIP.Dispose();

			base.OnClosing(e);
		}

		/// <summary>
		/// If we resize (e.g. because the SIP is shown) change the 
		/// height of the user control by the same amount.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Resizing is deferred to a pool thread so the input panel bounds can settle first; ResizeContainer
			// marshals the change back to the UI thread. The panel takes the client area, which under
			// Mono is smaller than the form by its border and menu.
			ThreadPool.QueueUserWorkItem(ResizeContainer);
		}

		/// <summary>
		/// This method handles the changing of the settings panel.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MenuItemClick(object sender, EventArgs e)
		{
			// Only TaggedMenuItem instances are given this handler, so the cast does not yield
			// null here.
			TaggedMenuItem item = sender as TaggedMenuItem;

			// The old panel is hidden before the new one is shown, so only one panel is ever
			// visible.
			fCurrentControl.Visible = false;
			fCurrentMenu.Checked = false;

			UserControl control = item.TypedTag<UserControl>(kControlTag);
			control.Visible = true;

			fCurrentControl = control;
			fCurrentMenu = item;
			fCurrentMenu.Checked = true;
		}

		/// <summary>
		/// Cancels the screen and closes it.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void miCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Saves the current settings and closes the form.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void miSave_Click(object sender, EventArgs e)
		{
			// Save runs before Close so all values are written before the form goes away.
			Save();

			this.Close();
		}

		private void SIP_EnabledChanged(object sender, EventArgs e)
		{
			// The panel shrinks by the input panel height. For example, a 268-pixel form with an
			// 80-pixel panel leaves 188.
			if (SIP.Enabled)
				pnlContainer.Size = new System.Drawing.Size(this.Width, this.Height - SIP.Bounds.Height);
			else
				pnlContainer.Size = new System.Drawing.Size(this.Width, this.Height);
		}
		
		/// <summary>
		/// Each control writes its values into the shared settings first; fSettings.Save comes last
		/// so a single persist includes every change.
		/// </summary>
		private void Save()
		{
			ucAccount.Save();
			ucClientSettings.Save();
			ucSystemSettings.Save();
			
			fTaskPlugin.Save();
			fFormPlugin.Save();
			fEventPlugin.Save();
			fMenuPlugin.Save();
			fPostFormPlugin.Save();
			fPendingItemPlugin.Save();
			fMessageFormPlugin.Save();

			fSettings.Save();
		}

		/// <summary>
		/// This method will resize the container when the SIP pops out.
		/// This will not happen fast enough to capture all events, so we
		/// must sleep a short while.
		/// </summary>
		/// <param name="target"></param>
		private void ResizeContainer(object target)
		{
			// The wait gives the input panel time to report its final Enabled and Bounds values.
			Thread.Sleep(200);

			// The form may have been closed during the wait, disposing the input panel in
			// OnClosing; then there is nothing left to resize, nor a window to invoke on.
			if (this.IsDisposed || !this.IsHandleCreated)
				return;

			// This runs on a pool thread, so the control change must go through Invoke; the pool
			// thread blocks until it finishes.
			this.Invoke(new AnonymousDelegate(()=>
				{
					if (!this.Visible)
						return;
					if (SIP.Enabled)
						pnlContainer.Size = new System.Drawing.Size(this.ClientSize.Width, this.ClientSize.Height - SIP.Bounds.Height);
					else
						pnlContainer.Size = new System.Drawing.Size(this.ClientSize.Width, this.ClientSize.Height);					
				}));
		}

		#region Fields

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem miSave;
		private System.Windows.Forms.MenuItem miSettings;
		private System.Windows.Forms.MenuItem miSep;
		private System.Windows.Forms.MenuItem miCancel;
		private Twaddle.UI.Controls.Settings.Account ucAccount;
		private Twaddle.UI.Controls.Settings.ClientSettings ucClientSettings;
		private Twaddle.UI.Controls.Settings.SystemSettings ucSystemSettings;
		private Microsoft.WindowsCE.Forms.InputPanel SIP;
		private System.Windows.Forms.Panel pnlContainer;

		private PluginControl<ITaskPlugin> fTaskPlugin;
		private PluginControl<IFormControlPlugin> fFormPlugin;
		private PluginControl<IEventResponderPlugin> fEventPlugin;
		private PluginControl<IMenuPlugin> fMenuPlugin;
		private PluginControl<IPostFormControlPlugin> fPostFormPlugin;
		private PluginControl<ISendMessageFormControlPlugin> fMessageFormPlugin;
		private PluginControl<IPendingItemProcessorPlugin> fPendingItemPlugin;

		private IAppSettings fSettings;
		private UserControl fCurrentControl;
		private TaggedMenuItem fCurrentMenu;

		#endregion
	}
}
