/*
 * Lets the user attach one picture to a post, picked from a file or taken with the camera, and
 * shows it in the preview. The chosen path is held in fImagePath. Submitted stores it in the
 * pending tweet under the PicturePath tag with a DoNotShortenURLs flag, and Init with a pending
 * tweet loads it back. SetImage is the single place where the path and the preview bitmap change.
 */
using System;
using System.Collections.Generic;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using Microsoft.WindowsMobile.Status;

namespace Twaddle.Plugin.Basic.PicturePostFormControl
{
	public partial class Control : UserControl, IPostFormControl
	{
		private const string kCameraFilename = "TwaddlePic";
		private int fImageNumber = 1;
		private string fImagePath = String.Empty;
		private const string kMyPictures = "My Pictures";
		public const string TagImagePath = "PicturePath";
		private IDependencyResolver fResolver;

		public Control(IDependencyResolver resolver)
		{
			fResolver = resolver;
			InitializeComponent();
			// Without a camera, the photo button is removed and the preview grows upward to the
			// button's top to take its space.
			if (!SystemState.CameraPresent)
			{
				pbPreview.Bounds = new Rectangle(pbPreview.Left, btnTakePhoto.Top, pbPreview.Width, pbPreview.Bottom - btnTakePhoto.Top);
				this.Controls.Remove(btnTakePhoto);
				btnTakePhoto.Dispose();
				btnTakePhoto = null;
			}
			else
			{
				btnTakePhoto.Click += btnTakePhoto_Click;
			}
			btnFile.Click += btnFile_Click;
			btnClear.Click += btnClear_Click;
		}

		#region IPostFormControl Members

		public System.Windows.Forms.Control PostFormControl
		{
			get { return this; }
		}

		public string DisplayName
		{
			get { return "Pictures"; }
		}

		public System.Collections.Generic.ICollection<MenuItem> RightSoftKeyMenuItems()
		{
			return new List<MenuItem>();
		}

		public IDisposableImage Icon
		{
			get { return null; }
		}

		public void Init(IStatus replyStatus, string initialContent)
		{
		}

		public void Init(IPendingTweet pending)
		{
			if (pending.HasData<string>(TagImagePath))
			{
				SetImage(pending.GetData<string>(TagImagePath));
			}
		}

		public void Activated()
		{
		}

		public void Deactivated()
		{
		}

		public void Submitted(IPendingTweet pending)
		{
			if (!string.IsNullOrEmpty(fImagePath))
			{
				pending.AddData<string>(TagImagePath, fImagePath);
				pending.AddData<bool>("DoNotShortenURLs",true);
			}
		} 

		#endregion

		private void btnClear_Click(object sender, EventArgs e)
		{
			SetImage(null);
		}

		private void btnFile_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.InitialDirectory = kMyPictures;
				dialog.Filter = "All Files (*.*)|*.*|All Images (*.jpg,*.png,*.bmp,*.gif)|*.jpg;*.png;*.bmp;*.gif";
				// FilterIndex is 1-based, so 2 opens the dialog on the images filter.
				dialog.FilterIndex = 2;
				if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					SetImage(dialog.FileName);
				}
			}
		}

		private void btnTakePhoto_Click(object sender, EventArgs e)
		{
			string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), kMyPictures);
			// Names run TwaddlePic_001.jpg, TwaddlePic_002.jpg and so on. fImageNumber is kept
			// between clicks, so the search resumes from the last number used.
			string filename = String.Format("{0}_{1:d3}.jpg", kCameraFilename,fImageNumber);
			while (File.Exists(System.IO.Path.Combine(path,filename)))
			{
				filename = String.Format("{0}_{1:d3}.jpg", kCameraFilename, ++fImageNumber);
			}

			// The camera returns the saved file name through the same variable, and SetImage uses
			// that name.
			if (Camera.CaptureImage(path, filename, new Size(1024,768), Camera.Quality.Normal, out filename))
			{
				SetImage(filename);
			}
		}

		private void SetImage(string path)
		{
			// The old bitmap is disposed here because the preview does not dispose it when
			// replaced.
			if (pbPreview.Image != null)
			{
				pbPreview.Image.Dispose();
				pbPreview.Image = null;
			}

            // The path is kept even if the bitmap fails to load, so Submitted still attaches it;
            // null or empty clears the picture.
            fImagePath = path;
			if (!string.IsNullOrEmpty(fImagePath))
			{
				try
				{
					pbPreview.Image = new Bitmap(fImagePath);
				}
				catch { }
			}
		}
	}
}
