/*
 * Hosts plugins of type TPlugin in a Windows CE form that has a Post/Options soft-key menu, an
 * icon bar docked at the bottom and a panel for plugin content. Initialise goes through the
 * discovered plugins, skips any disabled in app settings, creates the rest and keeps only those
 * the subclass's PluginLoaded accepts, then selects the first icon-bar item. Each icon-bar
 * selection, and the form's Load, runs IconBarChanged. It adds Cancel to the Options menu and
 * shows a floating label that a timer hides. The soft input panel resizes the plugin panel as it
 * opens and closes. OnClosing detaches the handlers and disposes the menu items, icon bar and
 * input panel before the base close runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Twaddle.Interface;
using Twaddle.UI.Utilities;
using Twaddle.Common.UI;

namespace Twaddle.UI.Controls
{
	public class BaseUpdateForm<TPlugin, TForm> 
		: BaseForm
		where TPlugin : IPlugin
	{
		/// <summary>
		/// Holds, in discovery order, only the plugins for which PluginLoaded returned true.
		/// </summary>
		private List<TPlugin> fPlugins = new List<TPlugin>();
		private Timer fHideLabelTimer = new Timer();
		private MenuItem fItemSep = new MenuItem();
		private MenuItem fItemClose = new MenuItem();
		/// <summary>
		/// Milliseconds the floating label stays visible after a tab change.
		/// </summary>
		private const int kHideLabelInterval = 3000;

		public BaseUpdateForm(IDependencyResolver resolver)
		{
			fResolver = resolver;
			InitializeComponent();

			fHideLabelTimer.Interval = kHideLabelInterval;

			fItemSep.Text = "-";
			fItemClose.Text = "Cancel";
			fItemClose.Click += new EventHandler(fItemClose_Click);

			miPost.Click += new EventHandler(miPost_Click);
			SIP.EnabledChanged += new EventHandler(SIP_EnabledChanged);
			ucIconBar.SelectedItemChanged += new Twaddle.Interface.IIconBarHandler.SelectedItemChangedHandler(IconBar_SelectedItemChanged);
			fHideLabelTimer.Tick += new EventHandler(fHideLabelTimer_Tick);
			// A control takes the focus only once the form has a window, so the tab is activated again then.
			Load += delegate { IconBarChanged(ucIconBar.SelectedItem); };

			// The timer starts off, and only IconBarChanged turns it on.
			fHideLabelTimer.Enabled = false;

			// Resolver reads fResolver, so this depends on the assignment at the top of the
			// constructor; each image is wrapped in a new Bitmap before the factory is disposed.
			using (var imageFactory = Resolver.Resolve<IImageFactory>())
			{
				ucIconBar.Background = new Bitmap(imageFactory.Image(@"IconBar\background.png", PathBase.ApplicationWorkingDirectory));
				ucIconBar.ExpanderImage = new Bitmap(imageFactory.Image(@"IconBar\expander.png", PathBase.ApplicationWorkingDirectory));
			}
		}

		#region Event Handlers

		private void miCancel_Click(object sender, EventArgs e)
		{
			Result = DialogResult.Cancel;
			OnCancel();
		}

		private void miPost_Click(object sender, EventArgs e)
		{
			Result = DialogResult.OK;
			OnSubmit();
		}

		void SIP_EnabledChanged(object sender, EventArgs e)
		{
			// With the input panel up, the plugin panel shrinks to the visible desktop height;
			// otherwise it takes the form height less the icon bar, e.g. 268 - 38 = 230.
			if (SIP.Enabled == true)
			{
				this.pnlPluginContainer.Height = SIP.VisibleDesktop.Height;
			}
			else
			{
				this.pnlPluginContainer.Height = (this.Height - ucIconBar.Height);
			}
		}

		void IconBar_SelectedItemChanged(IIconBar sender, IIconBarItem selection)
		{
			IconBarChanged(selection);
		}

		void fItemClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Switching the timer off here makes each showing of the label last one interval only.
		/// </summary>
		void fHideLabelTimer_Tick(object sender, EventArgs e)
		{
			ucFloatingLabel.Visible = false;
			fHideLabelTimer.Enabled = false;
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Removing handlers through new delegate instances still works, because delegate removal
		/// matches on target and method.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			miPost.Click -= new EventHandler(miPost_Click);
			SIP.EnabledChanged -= new EventHandler(SIP_EnabledChanged);
			ucIconBar.SelectedItemChanged -= new Twaddle.Interface.IIconBarHandler.SelectedItemChangedHandler(IconBar_SelectedItemChanged);
			fHideLabelTimer.Tick -= new EventHandler(fHideLabelTimer_Tick);
			miOptions.Dispose();
			miPost.Dispose();
			ucIconBar.Dispose();
			SIP.Dispose();
			base.OnClosing(e);
		}
		#endregion

		#region Virtual Methods
		public virtual string Content
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		protected IDependencyResolver Resolver
		{
			get { return fResolver; }
		}

		protected virtual void OnSubmit()
		{
			this.DialogResult = DialogResult.OK;
		}

		protected virtual void OnCancel()
		{
			this.DialogResult = DialogResult.Cancel;
		}

		protected virtual void Initialise()
		{
			// A plugin with no stored enable setting counts as enabled, because the default passed
			// is true.
			foreach (var pluginInfo in PluginFinder.Plugins<TPlugin>())
			{
				if (AppSettings.Get<bool>(Constants.Settings.Plugins.EnableKey(pluginInfo), true))
				{
					TPlugin plugin = pluginInfo.CreateInstance<TPlugin>();
					if (PluginLoaded(pluginInfo, plugin))
					{
						fPlugins.Add(plugin);
					}
				}
			}

			// Runs the tab change for the first icon-bar item once all plugins have been offered
			// to PluginLoaded.
			IconBarChanged(ucIconBar.ItemAt(0));
		}

		protected IStatusListControl StatusListControl
		{
			get { throw new NotImplementedException(); }
		}

		protected IFontRepository FontRepository
		{
			get { throw new NotImplementedException(); }
		}

		protected IIconBar IconBar
		{
			get { return this.ucIconBar; }
		}

		protected ICollection<TPlugin> Plugins
		{
			get { return fPlugins; }
		}

		protected TForm CurrentForm
		{
			get { return fCurrentForm; }
			set { fCurrentForm = value; }
		}

		protected FloatingLabel FloatingLabel
		{
			get { return ucFloatingLabel; }
		}

		protected Control PluginContainer
		{
			get { return this.pnlPluginContainer; }
		}

		/// <summary>
		/// The base version rejects every plugin, so a subclass must override it and return true
		/// for any plugin to be kept in Plugins.
		/// </summary>
		protected virtual bool PluginLoaded(Twaddle.UI.Utilities.Plugin info, TPlugin plugin)
		{
			return false;
		}

		protected MenuItem RightSoftKeyMenu
		{
			get { return miOptions; }
		}

		protected virtual void IconBarChanged(IIconBarItem selected)
		{
			// The separator goes in only when Options already has entries, so Cancel is never
			// preceded by a lone separator.
			if (this.RightSoftKeyMenu.MenuItems.Count > 0)
			{
				this.RightSoftKeyMenu.MenuItems.Add(fItemSep);
			}
			this.RightSoftKeyMenu.MenuItems.Add(fItemClose);

			// hide our nice little overlay after 3 seconds
			fHideLabelTimer.Enabled = false;
			// Disabling the timer before enabling it restarts the countdown, so a quick second
			// change still gets the full interval.
			ucFloatingLabel.Visible = true;
			fHideLabelTimer.Enabled = true;
		}

		#endregion

		#region Designer
		private System.ComponentModel.IContainer components;
		private MainMenu menuMain;
		private MenuItem miPost;
		private InputPanel SIP;
		private MenuItem miOptions;
		private IconBar ucIconBar;
		private System.Windows.Forms.Panel pnlPluginContainer;
		private FloatingLabel ucFloatingLabel;

		private IDependencyResolver fResolver;
		private TForm fCurrentForm;

		/// <summary>
		/// Lays out a 240x268 design: a 38-pixel icon bar docked at the bottom and a 230-pixel
		/// plugin panel above it that holds the floating label.
		/// </summary>
		private void InitializeComponent()
		{
			this.miOptions = new System.Windows.Forms.MenuItem();
			this.menuMain = new System.Windows.Forms.MainMenu();
			this.miPost = new System.Windows.Forms.MenuItem();
			this.SIP = new Microsoft.WindowsCE.Forms.InputPanel();
			this.ucIconBar = new IconBar();
			this.pnlPluginContainer = new System.Windows.Forms.Panel();
			this.ucFloatingLabel = new FloatingLabel();
			this.pnlPluginContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// miOptions
			// 
			this.miOptions.Text = "Options";
			// 
			// menuMain
			// 
			this.menuMain.MenuItems.Add(this.miPost);
			this.menuMain.MenuItems.Add(this.miOptions);
			// 
			// miPost
			// 
			this.miPost.Text = "Post";
			// 
			// ucIconBar
			// 
			this.ucIconBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ucIconBar.IsExpanded = true;
			this.ucIconBar.Location = new System.Drawing.Point(0, 230);
			this.ucIconBar.Name = "ucIconBar";
			this.ucIconBar.Size = new System.Drawing.Size(240, 38);
			this.ucIconBar.TabIndex = 1;
			// 
			// pnlPluginContainer
			// 
			this.pnlPluginContainer.Anchor = (((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.pnlPluginContainer.Controls.Add(this.ucFloatingLabel);
			this.pnlPluginContainer.Location = new System.Drawing.Point(0, 0);
			this.pnlPluginContainer.Name = "pnlPluginContainer";
			this.pnlPluginContainer.Size = new System.Drawing.Size(240, 230);
			// 
			// ucFloatingLabel
			// 
			this.ucFloatingLabel.Anchor = (((System.Windows.Forms.AnchorStyles.Top 
				| System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.ucFloatingLabel.BackColor = System.Drawing.SystemColors.ControlDark;
			this.ucFloatingLabel.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Bold);
			this.ucFloatingLabel.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.ucFloatingLabel.Location = new System.Drawing.Point(0, 0);
			this.ucFloatingLabel.Name = "ucFloatingLabel";
			this.ucFloatingLabel.Size = new System.Drawing.Size(240, 230);
			this.ucFloatingLabel.TabIndex = 0;
			// 
			// BaseUpdateForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			// Attached before the client size is set, so that Mono does not take the menu's height
			// from the client area.
			this.Menu = this.menuMain;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.ucIconBar);
			this.Controls.Add(this.pnlPluginContainer);
			this.Name = "BaseUpdateForm";
			this.Text = "Twaddle";
			this.pnlPluginContainer.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
