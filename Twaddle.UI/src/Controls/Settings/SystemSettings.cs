using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using OpenNETCF.Drawing;

using Twaddle.Interface;

namespace Twaddle.UI.Controls.Settings
{
	/// <summary>
	/// Implements the application/device settings UI.
	/// </summary>
	public class SystemSettings : UserControl
	{
		/// <summary>
		/// Initializes the layout and reads in the current values
		/// to populate the control.
		/// </summary>
		public SystemSettings()
		{
			InitializeComponent();

			// The checkbox reflects whether the link file exists, not a stored setting.
			cbAutoStart.Checked = File.Exists(kLink);
		}

		/// <summary>
		/// Handles the creation and deletion of the autostart lnk file.
		/// see: http://www.codeproject.com/mobile/W2kTOWM5LPH.asp for more details.
		/// </summary>
		public void Save()
		{
			// The file is only touched when its presence differs from the checkbox, so an existing
			// link is never rewritten.
			if (File.Exists(kLink) && cbAutoStart.Checked == false)
			{
				File.Delete(kLink);
			}

			if (File.Exists(kLink) == false && cbAutoStart.Checked == true)
			{
				// The target is the local path of the executing assembly's CodeBase; the return value is
				// ignored, so a failed create goes unreported.
				CreateLink(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath, kLink, string.Empty);
			}
		}

		#region private methods

		private static bool CreateLink(string destination, string shortCut, string parameters)
		{
			bool success = false;

			try
			{
				bool containsSpace = false;

				destination = destination.Trim();

				if (destination.IndexOf(' ') > -1)
				{
					containsSpace = true;
				}

				string target = destination;

				// The size counts the destination, the parameters and one separator, and the
				// quotes added below. A 10-character path with no parameters gives 11.
				int size = destination.Length + parameters.Length + 1;

				if (containsSpace)
				{
					// The path is quoted when it contains a space so the target is not split
					// there.
					target = string.Format("\"{0}\"", target);
					size += 2;
				}

				if (parameters != null && parameters.Length > 0)
				{
					target = target + " " + parameters;
				}

				FileStream fileStream = new FileStream(
					shortCut,
					FileMode.Create,
					FileAccess.Write,
					FileShare.ReadWrite);

				StreamWriter writer = new StreamWriter(fileStream);

				// The file holds one line in the form size#target.
				writer.WriteLine(size.ToString() + "#" + target);

				writer.Close();
				fileStream.Close();

				success = true;
			}
			catch
			{
				// Any exception while writing turns into a false return.
				success = false;
			}

			return success;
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
			this.lblHeading = new System.Windows.Forms.Label();
			this.lblAutostart = new System.Windows.Forms.Label();
			this.cbAutoStart = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// lblHeading
			// 
			this.lblHeading.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.lblHeading.Location = new System.Drawing.Point(16, 4);
			this.lblHeading.Name = "lblHeading";
			this.lblHeading.Size = new System.Drawing.Size(200, 20);
			this.lblHeading.Text = "System Settings";
			// 
			// lblAutostart
			// 
			this.lblAutostart.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblAutostart.Location = new System.Drawing.Point(16, 24);
			this.lblAutostart.Name = "lblAutostart";
			this.lblAutostart.Size = new System.Drawing.Size(200, 20);
			this.lblAutostart.Text = "Autostart";
			// 
			// cbAutoStart
			// 
			this.cbAutoStart.Location = new System.Drawing.Point(16, 47);
			this.cbAutoStart.Name = "cbAutoStart";
			this.cbAutoStart.Size = new System.Drawing.Size(200, 20);
			this.cbAutoStart.TabIndex = 18;
			this.cbAutoStart.Text = "Automatically start on reset";
			// 
			// SystemSettings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.Controls.Add(this.cbAutoStart);
			this.Controls.Add(this.lblAutostart);
			this.Controls.Add(this.lblHeading);
			this.Name = "SystemSettings";
			this.Size = new System.Drawing.Size(240, 268);
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// A link in the device Startup folder launches the application at reset.
		/// </summary>
		private const string kLink = "\\Windows\\Startup\\Twaddle.lnk";

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblHeading;
		private System.Windows.Forms.Label lblAutostart;
		private System.Windows.Forms.CheckBox cbAutoStart;
	}
}
