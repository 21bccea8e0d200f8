using System.Drawing;
using System.Windows.Forms;
using Twaddle.Common.UI;
using Twaddle.Common.Utilities;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
namespace Twaddle.Plugin.Basic.FriendsFormControl
{
  partial class Friends
  {
    private System.ComponentModel.IContainer components = null;
    private StatusListBox ucFriends;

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
      this.ucFriends = new Twaddle.Common.UI.StatusListBox();
      this.SuspendLayout();
      // 
      // ucFriends
      // 
      this.ucFriends.BackColor = System.Drawing.SystemColors.ControlLight;
      this.ucFriends.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ucFriends.Location = new System.Drawing.Point(0, 0);
      this.ucFriends.Name = "ucFriends";
      this.ucFriends.Size = new System.Drawing.Size(240, 268);
      this.ucFriends.TabIndex = 0;
      // 
      // Friends
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.BackColor = System.Drawing.SystemColors.ControlLight;
      this.Controls.Add(this.ucFriends);
      this.Name = "Friends";
      this.Size = new System.Drawing.Size(240, 268);
      this.ResumeLayout(false);
    }
  }
}
