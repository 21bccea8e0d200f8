namespace Twaddle.Plugin.Basic.CurrentUserTimelineFormControl
{
    partial class CurrentUserTimeline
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

        private void InitializeComponent()
        {
            this.ucTimeLine = new Twaddle.Common.UI.StatusListBox();
            this.SuspendLayout();
            // 
            // ucTimeLine
            // 
            this.ucTimeLine.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ucTimeLine.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucTimeLine.Location = new System.Drawing.Point(0, 0);
            this.ucTimeLine.Name = "ucTimeLine";
            this.ucTimeLine.Size = new System.Drawing.Size(240, 268);
            this.ucTimeLine.TabIndex = 0;
            // 
            // CurrentUserTimeline
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.ucTimeLine);
            this.Name = "FriendsTimeline";
            this.Size = new System.Drawing.Size(240, 268);
            this.ResumeLayout(false);
        }

        private Twaddle.Common.UI.StatusListBox ucTimeLine;
    }
}
