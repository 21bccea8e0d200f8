/*
 * A settings panel that loads five client preferences from AppSettings into its controls on
 * construction and writes them back only when Save is called. InitializeComponent must run first,
 * since the constructor assigns values to the controls it creates. Save stores whatever the
 * controls hold at that moment.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Twaddle.UI.Controls.Settings
{
	public class ClientSettings : UserControl
	{
		private IContainer components;
		private Label lblHeading;
		private Label lblStatusCount;
		private Label lblScaleImages;
		private CheckBox cbScaleImage;
		private Label lblPostDelay;
		private Label lblExitMenuItem;
		private CheckBox cbExitMenuItem;
		/// <summary>
		/// Ranges come from InitializeComponent: 0 to 250 statuses and 0 to 25 for the post delay,
		/// with NumericUpDown's default minimum of 0.
		/// </summary>
		private NumericUpDown nudStatusesToDisplay;
		private NumericUpDown nudDelayBeforePosting;
		private Label lblScrollSpeed;
		private ComboBox ddlScrollSpeed;

		public ClientSettings()
		{
			InitializeComponent();
			// Defaults apply only when no setting is stored; a stored value outside a control's
			// range will throw when assigned.
			nudStatusesToDisplay.Value = AppSettings.Get<int>("StatusesToDisplay", Constants.Settings.Client.StatusesToDisplayDefault);
			cbScaleImage.Checked = AppSettings.Get<bool>("ScaleImages", true);
			nudDelayBeforePosting.Value = AppSettings.Get<int>("PostDelay", Constants.Settings.Client.PostDelayDefault);
			cbExitMenuItem.Checked = AppSettings.Get<bool>("ShowExitMenuItem", true);
			// The combo index is the enum's numeric value, so the item order below must match the
			// ScrollSpeedSettings order.
			ddlScrollSpeed.SelectedIndex = (int)AppSettings.Get<Twaddle.Constants.Settings.Client.ScrollSpeedSettings>("ScrollSpeed", Twaddle.Constants.Settings.Client.ScrollSpeedSettings.Medium);
		}

		/// <summary>
		/// Uses the same keys the constructor reads, so saved values are what the next instance
		/// loads.
		/// </summary>
		public void Save()
		{
			AppSettings.Set("StatusesToDisplay", (int)nudStatusesToDisplay.Value);
			AppSettings.Set("ScaleImages", cbScaleImage.Checked);
			AppSettings.Set("PostDelay", (int)nudDelayBeforePosting.Value);
			AppSettings.Set("ShowExitMenuItem", cbExitMenuItem.Checked);
			// An index of -1 with nothing selected would be saved as -1.
			AppSettings.Set("ScrollSpeed", ddlScrollSpeed.SelectedIndex);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Positions assume 96 DPI; with DPI scaling they grow on denser screens.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblHeading = new Label();
			this.lblStatusCount = new Label();
			this.lblScaleImages = new Label();
			this.cbScaleImage = new CheckBox();
			this.lblPostDelay = new Label();
			this.lblExitMenuItem = new Label();
			this.cbExitMenuItem = new CheckBox();
			this.nudStatusesToDisplay = new NumericUpDown();
			this.nudDelayBeforePosting = new NumericUpDown();
			this.lblScrollSpeed = new Label();
			this.ddlScrollSpeed = new ComboBox();
			this.SuspendLayout();
			// 
			// lblHeading
			// 
			this.lblHeading.Font = new Font("Tahoma", 10F, FontStyle.Bold);
			this.lblHeading.Location = new Point(16, 4);
			this.lblHeading.Name = "lblHeading";
			this.lblHeading.Size = new Size(200, 20);
			this.lblHeading.Text = "Client Settings";
			// 
			// lblStatusCount
			// 
			this.lblStatusCount.Font = new Font("Tahoma", 9F, FontStyle.Bold);
			this.lblStatusCount.Location = new Point(16, 27);
			this.lblStatusCount.Name = "lblStatusCount";
			this.lblStatusCount.Size = new Size(130, 20);
			this.lblStatusCount.Text = "Statuses to display";
			// 
			// lblScaleImages
			// 
			this.lblScaleImages.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.lblScaleImages.Font = new Font("Tahoma", 9F, FontStyle.Bold);
			this.lblScaleImages.Location = new Point(16, 50);
			this.lblScaleImages.Name = "lblScaleImages";
			this.lblScaleImages.Size = new Size(200, 20);
			this.lblScaleImages.Text = "Scale images";
			// 
			// cbScaleImage
			// 
			this.cbScaleImage.Location = new Point(16, 73);
			this.cbScaleImage.Name = "cbScaleImage";
			this.cbScaleImage.Size = new Size(200, 20);
			this.cbScaleImage.TabIndex = 20;
			this.cbScaleImage.Text = "Scale images based on display";
			// 
			// lblPostDelay
			// 
			this.lblPostDelay.Font = new Font("Tahoma", 9F, FontStyle.Bold);
			this.lblPostDelay.Location = new Point(16, 98);
			this.lblPostDelay.Name = "lblPostDelay";
			this.lblPostDelay.Size = new Size(141, 20);
			this.lblPostDelay.Text = "Delay before posting";
			// 
			// lblExitMenuItem
			// 
			this.lblExitMenuItem.Font = new Font("Tahoma", 9F, FontStyle.Bold);
			this.lblExitMenuItem.Location = new Point(16, 121);
			this.lblExitMenuItem.Name = "lblExitMenuItem";
			this.lblExitMenuItem.Size = new Size(200, 20);
			this.lblExitMenuItem.Text = "Exit menu item";
			// 
			// cbExitMenuItem
			// 
			this.cbExitMenuItem.Location = new Point(16, 145);
			this.cbExitMenuItem.Name = "cbExitMenuItem";
			this.cbExitMenuItem.Size = new Size(200, 20);
			this.cbExitMenuItem.TabIndex = 35;
			this.cbExitMenuItem.Text = "Show exit menu item";
			// 
			// nudStatusesToDisplay
			// 
			this.nudStatusesToDisplay.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.nudStatusesToDisplay.Location = new Point(152, 25);
			this.nudStatusesToDisplay.Maximum = new decimal(new int[] { 250, 0, 0, 0 });
			this.nudStatusesToDisplay.Name = "nudStatusesToDisplay";
			this.nudStatusesToDisplay.Size = new Size(64, 22);
			this.nudStatusesToDisplay.TabIndex = 42;
			// 
			// nudDelayBeforePosting
			// 
			this.nudDelayBeforePosting.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.nudDelayBeforePosting.Location = new Point(152, 96);
			this.nudDelayBeforePosting.Maximum = new decimal(new int[] { 25, 0, 0, 0 });
			this.nudDelayBeforePosting.Name = "nudDelayBeforePosting";
			this.nudDelayBeforePosting.Size = new Size(64, 22);
			this.nudDelayBeforePosting.TabIndex = 43;
			// 
			// lblScrollSpeed
			// 
			this.lblScrollSpeed.Font = new Font("Tahoma", 9F, FontStyle.Bold);
			this.lblScrollSpeed.Location = new Point(16, 168);
			this.lblScrollSpeed.Name = "lblScrollSpeed";
			this.lblScrollSpeed.Size = new Size(91, 20);
			this.lblScrollSpeed.Text = "Scroll Speed";
			// 
			// ddlScrollSpeed
			// 
			this.ddlScrollSpeed.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.ddlScrollSpeed.Items.Add("Very Slow");
			this.ddlScrollSpeed.Items.Add("Slow");
			this.ddlScrollSpeed.Items.Add("Medium");
			this.ddlScrollSpeed.Items.Add("Fast");
			this.ddlScrollSpeed.Items.Add("Very Fast");
			this.ddlScrollSpeed.Location = new Point(113, 166);
			this.ddlScrollSpeed.Name = "ddlScrollSpeed";
			this.ddlScrollSpeed.Size = new Size(103, 22);
			this.ddlScrollSpeed.TabIndex = 52;
			// 
			// ClientSettings
			// 
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = SystemColors.ControlLight;
			this.Controls.Add(this.ddlScrollSpeed);
			this.Controls.Add(this.lblScrollSpeed);
			this.Controls.Add(this.nudDelayBeforePosting);
			this.Controls.Add(this.nudStatusesToDisplay);
			this.Controls.Add(this.cbExitMenuItem);
			this.Controls.Add(this.lblExitMenuItem);
			this.Controls.Add(this.lblPostDelay);
			this.Controls.Add(this.cbScaleImage);
			this.Controls.Add(this.lblScaleImages);
			this.Controls.Add(this.lblStatusCount);
			this.Controls.Add(this.lblHeading);
			this.Name = "ClientSettings";
			this.Size = new Size(240, 268);
			this.ResumeLayout(false);
		}
	}
}
