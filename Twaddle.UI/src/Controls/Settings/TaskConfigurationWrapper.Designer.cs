namespace Twaddle.UI.Controls.Settings
{
	partial class TaskConfigurationWrapper
	{
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.nudRefreshInterval = new System.Windows.Forms.NumericUpDown();
            this.lblRefresh = new System.Windows.Forms.Label();
            this.pnlContainer = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // nudRefreshInterval
            // 
            this.nudRefreshInterval.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.nudRefreshInterval.Location = new System.Drawing.Point(177, 3);
            this.nudRefreshInterval.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.nudRefreshInterval.Name = "nudRefreshInterval";
            this.nudRefreshInterval.Size = new System.Drawing.Size(60, 22);
            this.nudRefreshInterval.TabIndex = 0;
            // 
            // lblRefresh
            // 
            this.lblRefresh.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblRefresh.Location = new System.Drawing.Point(3, 5);
            this.lblRefresh.Name = "lblRefresh";
            this.lblRefresh.Size = new System.Drawing.Size(168, 20);
            this.lblRefresh.Text = "Refresh Interval";
            // 
            // pnlContainer
            // 
            this.pnlContainer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pnlContainer.BackColor = System.Drawing.SystemColors.ControlLight;
            this.pnlContainer.Location = new System.Drawing.Point(0, 29);
            this.pnlContainer.Name = "pnlContainer";
            this.pnlContainer.Size = new System.Drawing.Size(240, 239);
            // 
            // TaskConfigurationWrapper
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.pnlContainer);
            this.Controls.Add(this.lblRefresh);
            this.Controls.Add(this.nudRefreshInterval);
            this.Name = "TaskConfigurationWrapper";
            this.Size = new System.Drawing.Size(240, 268);
            this.ResumeLayout(false);
		}

		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.NumericUpDown nudRefreshInterval;
		private System.Windows.Forms.Label lblRefresh;
		private System.Windows.Forms.Panel pnlContainer;

	}
}
