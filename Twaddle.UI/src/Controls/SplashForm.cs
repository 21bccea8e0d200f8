/*
 * Shows an animated splash window while a thread-pool worker runs the application's startup steps,
 * then reports the outcome through DialogResult. A timer invalidates the progress strip, and
 * OnPaint draws one frame from a strip bitmap and moves to the next frame. The worker runs off the
 * UI thread, so every change to the window goes through SetText or Invoke. The worker blocks on an
 * AutoResetEvent until the user-info success or failure handler signals it. On failure it stops
 * and enables the control box so the user can close the window, and OnClosing then sets Abort; on
 * success Finish closes the window with OK.
 */
using System;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using Twaddle.Interface;
using Twaddle.UI.MiniDI.Attributes;
using System.IO;
using static Twaddle.Common.Power;

namespace Twaddle.UI.Controls
{
	public class SplashForm : BaseForm
	{
		/// <summary>
		/// progress.png holds the frames side by side, each this size, so frame n starts at x = n ×
		/// 220.
		/// </summary>
		private readonly Size fBitmapSize = new Size(220, 19);
		private readonly int fFrameCount = 10;
		/// <summary>
		/// The timer interval is in milliseconds, so a new frame is asked for every 100 ms.
		/// </summary>
		private readonly int fFrameLength = 100;

		private Bitmap fBitmap;
		private int fFrame;
		private Rectangle fProgressRect;
		private System.Windows.Forms.Timer fTimer = new System.Windows.Forms.Timer();
		/// <summary>
		/// Set only while OnPaint runs, so a timer tick during a paint does not queue another
		/// invalidate.
		/// </summary>
		private bool fRedrawing;
		private TwaddleForm fForm;
		private AutoResetEvent fWaitUserInfo;
		/// <summary>
		/// Written by the user-info handlers before the event is set, then read by the worker and
		/// by OnClosing to choose the DialogResult.
		/// </summary>
		private bool fUserInfoSuccess;

		private IContainer components;
		private PictureBox pbLogo;
		private Label lblInfo;
		private Label lblAuthor;

		public SplashForm(TwaddleForm form)
		{
			fForm = form;
			fWaitUserInfo = new AutoResetEvent(false);
			fUserInfoSuccess = false;

			InitializeComponent();

			Version version = Constants.Application.Version;
			lblAuthor.Text += string.Format(" - v{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);

			SetText("Initialising...");
			fBitmap = new Bitmap(Path.Combine(Constants.Application.Path, @"Content/progress.png"));

			// Centres the strip horizontally under the author label; with a width of 240 the left
			// edge is 120 − 110 = 10.
			fProgressRect = new Rectangle(Width / 2 - fBitmapSize.Width / 2, lblAuthor.Bottom, fBitmapSize.Width, fBitmapSize.Height);

			fTimer.Interval = fFrameLength;
			fTimer.Tick +=new EventHandler(fTimer_Tick);
			fTimer.Enabled = true;

			// Startup runs on a pool thread so the UI thread stays free to paint and animate.
			ThreadPool.QueueUserWorkItem(new WaitCallback(Startup));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			fRedrawing = true;

			using(SolidBrush b = new SolidBrush(BackColor))
				e.Graphics.FillRectangle(b, e.ClipRectangle);

			// The rectangle is worked out again on each paint, since the form's width or the
			// label's position may have changed.
			fProgressRect = new Rectangle(Width / 2 - fBitmapSize.Width / 2, lblAuthor.Bottom, fBitmapSize.Width, fBitmapSize.Height);

			if (e.ClipRectangle.IntersectsWith(fProgressRect))
			{
				// Frame 3 is read from source x = 3 × 220 = 660.
				Rectangle srcRect = new Rectangle(fFrame * fBitmapSize.Width, 0, fBitmapSize.Width, fBitmapSize.Height);
				e.Graphics.DrawImage(fBitmap, fProgressRect, srcRect, GraphicsUnit.Pixel);
			}

			fFrame++;
			// The frame wraps to 0 past the last one, so frames 0 to 9 are drawn.
			if (fFrame == fFrameCount)
				fFrame = 0;

			fRedrawing = false;
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Overriding this so that don't do anything - save some graphic time 
		}

		protected override void OnResize(EventArgs e)
		{
			fProgressRect = new Rectangle(Width / 2 - fBitmapSize.Width / 2, lblAuthor.Bottom, fBitmapSize.Width, fBitmapSize.Height);
			Invalidate(fProgressRect);
			base.OnResize(e);
		}

		/// <summary>
		/// The animation runs only while the splash is the active window.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			fTimer.Enabled = true;
			base.OnActivated(e);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			fTimer.Enabled = false;
			base.OnDeactivate(e);
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);
			fTimer.Dispose();

			// Any close that does not follow a successful user fetch, including the close after a
			// failure, reports Abort.
			DialogResult = (fUserInfoSuccess ? DialogResult.OK : DialogResult.Abort);
		}

		private void fTimer_Tick(object sender, EventArgs e)
		{
			// Skipped while a paint is in progress.
			if (!fRedrawing)
				Invalidate(fProgressRect);
		}

		private void Startup(object unused)
		{
			using(UnattendedMode unattended = new UnattendedMode())
			{				
				// The container is set up before all other startup steps.
				MiniDI.Container.Init(fForm, fForm);

				SetText("Upgrading database...");
				Database.Init();
				// The vacuum runs under the DatabaseLocker, so the vacuum statement does not
				// overlap other database work that also takes it.
				if (Database.RequireVacuum)
				{
					SetText("Compacting database...");
					using(new DatabaseLocker())
					{
						Database.ExecuteNonQuery("vacuum");
					}
				}

				SetText("Loading settings...");
				AppSettings.InitialLoad();

				SetText("Initialising background tasks...");
				CommandQueue.Manager.Init();
				UI.Events.SourceManager.Init();

				SetText("Loading plugins...");
				Utilities.PluginFinder.Init();

				if (string.IsNullOrEmpty(AppSettings.Get<string>(Constants.Settings.Account.AuthToken, string.Empty)))
				{
					// No auth token - assume this is the first time user has run us
					using(UI.Settings settingsForm = new UI.Settings(true))
					{
						settingsForm.ShowDialog();
						settingsForm.Close();
					}

					// After the first-run settings dialog closes, the splash is shown and
					// activated again on the UI thread.
					Invoke(new AnonymousDelegate( () =>
					{
						Show();
						BringToFront();
						Common.UI.Utilities.GUI.MakeWindowActive(this);
					}));
				}

				PeriodicUpdater.Manager.Init();

				SetText("Launching fetch of user details...");
				
				CurrentUserInfo.ReloadInfoAsync(
					new CurrentUserInfo.ReloadInfoSuccessHandler(ReloadInfoSuccessHandler),
					new CurrentUserInfo.ReloadInfoFailureHandler(ReloadInfoFailureHandler));
				SetText("Waiting for user details to finish...");
				
				// Waits with no timeout; only a call to one of the two handlers below lets startup
				// continue.
				fWaitUserInfo.WaitOne();

				if (!fUserInfoSuccess)
				{			
					SetText("Unable to fetch user details");
					// Startup stops here. The control box is enabled so the user can close the
					// splash, and OnClosing then reports Abort.
					Invoke(new AnonymousDelegate( () => { ControlBox = true; MinimizeBox = true; } ));
					return;
				}

				SetText("Launching task plugins...");
				PeriodicUpdater.Manager.RegisterTasks();

				SetText("Launching interface plugins...");
				fForm.SetupPlugins();

				SetText("Launching event responder plugins...");
				UI.Events.EventResponderManager.Init(fForm, fForm);

				Common.UI.Utilities.GUI.MakeWindowActive(this);

				SetText("Creating menu generation plugins...");
				Utilities.MenuItemFactory.Init(fForm, fForm);

				SetText("Finished...");

				
				Finish();
			}
		}

		private void Finish()
		{
			// Called from the worker thread, so it calls itself again on the UI thread before
			// closing.
			if(InvokeRequired)
			{
				Invoke(new AnonymousDelegate(() => { Finish(); } ));
				return;    
			}

			Close();
			DialogResult = DialogResult.OK;
		}

		private void SetText(string text)
		{
			// Same pattern as Finish: the label is updated only on its own thread.
			if(lblInfo.InvokeRequired) 
			{ 
				lblInfo.Invoke(new AnonymousDelegate(() => { SetText(text); } )); 
				return;
			}

			lblInfo.Text = text;
		}

		private void ReloadInfoSuccessHandler(Twaddle.Interface.Twitter.IUser user)
		{
			fUserInfoSuccess = true;
			fWaitUserInfo.Set();
		}

		private void ReloadInfoFailureHandler()
		{
			fUserInfoSuccess = false;
			fWaitUserInfo.Set();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SplashForm));
			pbLogo = new PictureBox();
			lblInfo = new Label();
			lblAuthor = new Label();
			SuspendLayout();

			pbLogo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			pbLogo.BackColor = Color.White;
			pbLogo.Image = (Image)resources.GetObject("pbLogo.Image");
			pbLogo.Location = new Point(3, 57);
			pbLogo.Name = "pbLogo";
			pbLogo.Size = new Size(240, 48);
			pbLogo.SizeMode = PictureBoxSizeMode.CenterImage;

			lblInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			lblInfo.Location = new Point(0, 154);
			lblInfo.Name = "lblInfo";
			lblInfo.Size = new Size(240, 24);
			lblInfo.Text = "...";
			lblInfo.TextAlign = ContentAlignment.TopCenter;

			lblAuthor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			lblAuthor.Location = new Point(0, 108);
			lblAuthor.Name = "lblAuthor";
			lblAuthor.Size = new Size(240, 20);
			lblAuthor.Text = "By @DalneRen";
			lblAuthor.TextAlign = ContentAlignment.TopCenter;

			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScroll = true;
			AutoValidate = AutoValidate.Disable;
			BackColor = Color.White;
			ClientSize = new Size(240, 294);
			ControlBox = false;
			Controls.Add(lblAuthor);
			Controls.Add(lblInfo);
			Controls.Add(pbLogo);
			MinimizeBox = false;
			Name = "SplashForm";
			Text = "Twaddle";
			ResumeLayout(false);
		}
	}
}
