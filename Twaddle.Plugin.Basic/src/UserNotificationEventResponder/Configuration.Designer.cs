namespace Twaddle.Plugin.Basic.UserNotificationEventResponder
{
	partial class Configuration
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.cbTimelinePopup = new System.Windows.Forms.CheckBox();
			this.cbTimelineEvenOnActive = new System.Windows.Forms.CheckBox();
			this.cbTimelineVibrate = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cbMentionVibrate = new System.Windows.Forms.CheckBox();
			this.cbMentionEvenOnActive = new System.Windows.Forms.CheckBox();
			this.cbMentionPopup = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cbMessageVibrate = new System.Windows.Forms.CheckBox();
			this.cbMessageEvenIfActive = new System.Windows.Forms.CheckBox();
			this.cbMessagePopup = new System.Windows.Forms.CheckBox();
			System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// cbTimelinePopup
			// 
			this.cbTimelinePopup.Location = new System.Drawing.Point(14, 33);
			this.cbTimelinePopup.Name = "cbTimelinePopup";
			this.cbTimelinePopup.Size = new System.Drawing.Size(100, 20);
			this.cbTimelinePopup.TabIndex = 0;
			this.cbTimelinePopup.Text = "Popup";
			// 
			// cbTimelineEvenOnActive
			// 
			this.cbTimelineEvenOnActive.Location = new System.Drawing.Point(14, 59);
			this.cbTimelineEvenOnActive.Name = "cbTimelineEvenOnActive";
			this.cbTimelineEvenOnActive.Size = new System.Drawing.Size(136, 20);
			this.cbTimelineEvenOnActive.TabIndex = 1;
			this.cbTimelineEvenOnActive.Text = "... Even if active";
			// 
			// cbTimelineVibrate
			// 
			this.cbTimelineVibrate.Location = new System.Drawing.Point(14, 85);
			this.cbTimelineVibrate.Name = "cbTimelineVibrate";
			this.cbTimelineVibrate.Size = new System.Drawing.Size(100, 20);
			this.cbTimelineVibrate.TabIndex = 2;
			this.cbTimelineVibrate.Text = "Vibrate";
			// 
			// label1
			// 
			label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			label1.Location = new System.Drawing.Point(3, 10);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(169, 20);
			label1.Text = "Timeline";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label2.Location = new System.Drawing.Point(3, 108);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(169, 20);
			this.label2.Text = "Mention";
			// 
			// cbMentionVibrate
			// 
			this.cbMentionVibrate.Location = new System.Drawing.Point(14, 183);
			this.cbMentionVibrate.Name = "cbMentionVibrate";
			this.cbMentionVibrate.Size = new System.Drawing.Size(100, 20);
			this.cbMentionVibrate.TabIndex = 7;
			this.cbMentionVibrate.Text = "Vibrate";
			// 
			// cbMentionEvenOnActive
			// 
			this.cbMentionEvenOnActive.Location = new System.Drawing.Point(14, 157);
			this.cbMentionEvenOnActive.Name = "cbMentionEvenOnActive";
			this.cbMentionEvenOnActive.Size = new System.Drawing.Size(136, 20);
			this.cbMentionEvenOnActive.TabIndex = 6;
			this.cbMentionEvenOnActive.Text = "... Even if active";
			// 
			// cbMentionPopup
			// 
			this.cbMentionPopup.Location = new System.Drawing.Point(14, 131);
			this.cbMentionPopup.Name = "cbMentionPopup";
			this.cbMentionPopup.Size = new System.Drawing.Size(100, 20);
			this.cbMentionPopup.TabIndex = 5;
			this.cbMentionPopup.Text = "Popup";
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label3.Location = new System.Drawing.Point(3, 206);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(169, 20);
			this.label3.Text = "Direct Message";
			// 
			// cbMessageVibrate
			// 
			this.cbMessageVibrate.Location = new System.Drawing.Point(14, 281);
			this.cbMessageVibrate.Name = "cbMessageVibrate";
			this.cbMessageVibrate.Size = new System.Drawing.Size(100, 20);
			this.cbMessageVibrate.TabIndex = 12;
			this.cbMessageVibrate.Text = "Vibrate";
			// 
			// cbMessageEvenIfActive
			// 
			this.cbMessageEvenIfActive.Location = new System.Drawing.Point(14, 255);
			this.cbMessageEvenIfActive.Name = "cbMessageEvenIfActive";
			this.cbMessageEvenIfActive.Size = new System.Drawing.Size(136, 20);
			this.cbMessageEvenIfActive.TabIndex = 11;
			this.cbMessageEvenIfActive.Text = "... Even if active";
			// 
			// cbMessagePopup
			// 
			this.cbMessagePopup.Location = new System.Drawing.Point(14, 229);
			this.cbMessagePopup.Name = "cbMessagePopup";
			this.cbMessagePopup.Size = new System.Drawing.Size(100, 20);
			this.cbMessagePopup.TabIndex = 10;
			this.cbMessagePopup.Text = "Popup";
			// 
			// Configuration
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.Controls.Add(this.label3);
			this.Controls.Add(this.cbMessageVibrate);
			this.Controls.Add(this.cbMessageEvenIfActive);
			this.Controls.Add(this.cbMessagePopup);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cbMentionVibrate);
			this.Controls.Add(this.cbMentionEvenOnActive);
			this.Controls.Add(this.cbMentionPopup);
			this.Controls.Add(label1);
			this.Controls.Add(this.cbTimelineVibrate);
			this.Controls.Add(this.cbTimelineEvenOnActive);
			this.Controls.Add(this.cbTimelinePopup);
			this.Name = "Configuration";
			this.Size = new System.Drawing.Size(214, 312);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.CheckBox cbTimelinePopup;
		private System.Windows.Forms.CheckBox cbTimelineEvenOnActive;
		private System.Windows.Forms.CheckBox cbTimelineVibrate;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox cbMentionVibrate;
		private System.Windows.Forms.CheckBox cbMentionEvenOnActive;
		private System.Windows.Forms.CheckBox cbMentionPopup;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox cbMessageVibrate;
		private System.Windows.Forms.CheckBox cbMessageEvenIfActive;
		private System.Windows.Forms.CheckBox cbMessagePopup;
	}
}
