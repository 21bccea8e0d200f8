namespace Twaddle.Plugin.Basic.PicturePostFormControl
{
	partial class Control
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnFile = new System.Windows.Forms.Button();
			this.pbPreview = new AspectRatioPictureBox();
			this.btnTakePhoto = new System.Windows.Forms.Button();
			this.btnClear = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnFile
			// 
			this.btnFile.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.btnFile.Location = new System.Drawing.Point(3, 3);
			// Mono draws a caption only where a whole line of the font fits, and this 8 point
			// face fits the 20 pixel button.
			this.btnFile.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.btnFile.Name = "btnFile";
			this.btnFile.Size = new System.Drawing.Size(234, 20);
			this.btnFile.TabIndex = 0;
			this.btnFile.Text = "Existing Image";
			// 
			// pbPreview
			// 
			this.pbPreview.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.pbPreview.Location = new System.Drawing.Point(4, 56);
			this.pbPreview.Name = "pbPreview";
			this.pbPreview.Size = new System.Drawing.Size(233, 145);
			// 
			// btnTakePhoto
			// 
			this.btnTakePhoto.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.btnTakePhoto.Location = new System.Drawing.Point(4, 30);
			this.btnTakePhoto.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.btnTakePhoto.Name = "btnTakePhoto";
			this.btnTakePhoto.Size = new System.Drawing.Size(232, 20);
			this.btnTakePhoto.TabIndex = 2;
			this.btnTakePhoto.Text = "Take Photo";
			// 
			// btnClear
			// 
			this.btnClear.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnClear.Location = new System.Drawing.Point(164, 207);
			this.btnClear.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new System.Drawing.Size(72, 20);
			this.btnClear.TabIndex = 3;
			this.btnClear.Text = "Clear";
			// 
			// Control
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.Controls.Add(this.btnClear);
			this.Controls.Add(this.btnTakePhoto);
			this.Controls.Add(this.pbPreview);
			this.Controls.Add(this.btnFile);
			this.Name = "Control";
			this.Size = new System.Drawing.Size(240, 230);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Button btnFile;
		private AspectRatioPictureBox pbPreview;
		private System.Windows.Forms.Button btnTakePhoto;
		private System.Windows.Forms.Button btnClear;
	}
}
