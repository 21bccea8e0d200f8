/*
 * Lets the user enter a username and password, sends them off as a queued XAuthCommand, and stores
 * the token and secret that come back. The constructor wires the handlers and sets the starting
 * state from whether an AuthToken is already stored. Submit locks the inputs and queues the
 * command. One of three callbacks then updates the controls through Invoke. Clear erases the
 * stored token and secret directly, without going through the queue. Save has no body, so nothing
 * is saved when the settings page asks for it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Twaddle.Interface;

namespace Twaddle.UI.Controls.Settings
{
    public partial class Account : UserControl
    {
        public Account()
        {
            InitializeComponent();

            txtUsername.TextChanged += new EventHandler(UserDetailsChanged);
            txtPassword.TextChanged += new EventHandler(UserDetailsChanged);
            btnSubmit.Click += new EventHandler(btnSubmit_Click);
            btnClear.Click += new EventHandler(btnClear_Click);

            btnSubmit.Enabled = false;
            // The same stored-token test decides two things: whether Clear can be pressed and
            // whether the label shows the current screen name instead of the designer default.
            btnClear.Enabled = !string.IsNullOrEmpty(AppSettings.Get<string>("AuthToken", string.Empty));
            if (btnClear.Enabled == true)
            {
                lblCurrent.Text = string.Format("Current screen name: {0}", CurrentUserInfo.ScreenName);
            }
        }

        public void Save()
        {
        }

        #region Private

        private string fAuthToken = string.Empty;

        private void UserDetailsChanged(object sender, EventArgs e)
        {
            // Both boxes must be non-empty. For example, username "a" with an empty password keeps
            // Submit disabled.
            btnSubmit.Enabled = (txtUsername.TextLength > 0 && txtPassword.TextLength > 0);
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            // Both values are blanked, but the constructor and the failure callbacks test only
            // AuthToken to decide whether an account exists.
            AppSettings.Set<string>("AuthToken", string.Empty);
            AppSettings.Set<string>("AuthSecret", string.Empty);

            txtPassword.Enabled = true;
            txtUsername.Enabled = true;
            btnClear.Enabled = false;
            lblResult.Text = string.Empty;
            lblCurrent.Text = "No account setup";
        }

        private void btnSubmit_Click(object sender, EventArgs e)
        {
            // Every input is locked until a callback unlocks it. This keeps a second submit from
            // being queued while the first is still pending. The old result text is cleared so a
            // stale message does not remain.
            Cursor.Current = Cursors.WaitCursor;
            Cursor.Show();
            btnSubmit.Enabled = false;
            txtUsername.Enabled = false;
            txtPassword.Enabled = false;
            btnClear.Enabled = false;
            lblResult.Text = string.Empty;
            // The settings instance passed here comes back as the settings argument of whichever
            // callback runs, and that callback reads and writes through it.
            Twaddle.UI.MiniDI.Container.Resolver.Resolve<ICommandQueue>().Queue<TokenDetails, IAppSettings>(new XAuthCommand(txtUsername.Text, txtPassword.Text), Twaddle.UI.MiniDI.Container.Resolver.Resolve<IAppSettings>(), XAuthSuccess, XAuthFail, XAuthException);
        }

        private void XAuthSuccess(ICommand<TokenDetails> command, IAppSettings settings, TokenDetails result)
        {
            // The token and secret are written before ReloadInfo and before the Invoke block that
            // shows the screen name.
            settings.Set<string>("AuthToken", result.Token);
            settings.Set<string>("AuthSecret", result.Secret);
            CurrentUserInfo.ReloadInfo();
            // Clearing the boxes fires TextChanged, and UserDetailsChanged then finds empty text
            // and keeps Submit disabled. The boxes stay disabled after success, so only Clear
            // unlocks them again.
            lblCurrent.Invoke(new AnonymousDelegate(delegate()
            {
                lblCurrent.Text = string.Format("Current screen name: {0}", CurrentUserInfo.ScreenName);
                lblResult.Text = "Success";
                btnClear.Enabled = true;
                txtUsername.Text = string.Empty;
                txtPassword.Text = string.Empty;
                Cursor.Current = Cursors.Default;
                Cursor.Hide();
            }));
        }

        /// <summary>
        /// A rejected login and an exception both leave the same state: inputs re-enabled and the
        /// token unchanged, so Clear is enabled again while a stored token exists.
        /// </summary>
        private void XAuthFail(ICommand<TokenDetails> command, IAppSettings settings)
        {
            lblResult.Invoke(new AnonymousDelegate(delegate()
            {
                lblResult.Text = "Authorisation failed. Verify username / password";
                btnSubmit.Enabled = true;
                txtUsername.Enabled = true;
                txtPassword.Enabled = true;
                btnClear.Enabled = !string.IsNullOrEmpty(settings.Get<string>("AuthToken", string.Empty));
                Cursor.Current = Cursors.Default;
                Cursor.Hide();
            }));
        }

        /// <summary>
        /// This restores exactly the same state and message as a rejected login, so the user cannot
        /// tell an exception from bad credentials.
        /// </summary>
        private void XAuthException(ICommand<TokenDetails> command, IAppSettings settings, Exception ex)
        {
            lblResult.Invoke(new AnonymousDelegate(delegate()
            {
                lblResult.Text = "Authorisation failed. Verify username / password";
                btnSubmit.Enabled = true;
                txtUsername.Enabled = true;
                txtPassword.Enabled = true;
                btnClear.Enabled = !string.IsNullOrEmpty(settings.Get<string>("AuthToken", string.Empty));
                Cursor.Current = Cursors.Default;
                Cursor.Hide();
            }));
        }
        #endregion
    }
}
