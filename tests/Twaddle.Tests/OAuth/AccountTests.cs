/*
 * Drives the Settings form's Account page through its own controls, found by walking the control
 * tree, and then checks what AppSettings holds. Find searches depth-first, Press clicks a button
 * by its caption, and Shows pumps messages until a label appears, because the page's results come
 * back through Invoke. Tests that change the stored account restore it, so later tests in the
 * "Program" collection still have a token.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Twaddle.Interface.Twitter;
using Twaddle.Tests.Support;
using Twaddle.UI;
using Twaddle.UI.Controls.Settings;
using Xunit;

namespace Twaddle.Tests.OAuth
{
	/// <summary>
	/// The Settings form's Account page, driven as a user does (fill in, press its buttons, Save),
	/// and the account the next start finds stored.
	/// </summary>
	[Collection("Program")]
	public class AccountTests
	{
		private static T Find<T>(Control parent, Predicate<T> match) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				// A child is tested itself before its own subtree is searched, so the first match
				// in control order wins; when nothing matches, the result is null.
				T found = (child is T && match((T)child)) ? (T)child : Find<T>(child, match);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		private static void Press(Control page, string caption)
		{
			// With no button of that caption, Find returns null and this line throws.
			Find<Button>(page, delegate(Button b) { return b.Text == caption; }).PerformClick();
		}

		/// <summary>
		/// Pumps the form's messages (the page's callbacks come back through Invoke) until a label
		/// reads text, or ten seconds pass.
		/// </summary>
		private static bool Shows(Control page, string text)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (Find<Label>(page, delegate(Label l) { return l.Text == text; }) == null && watch.ElapsedMilliseconds < 10000)
			{
				// DoEvents lets the queued Invoke callbacks run on this thread; without it, the
				// label would never change while the loop waits.
				Application.DoEvents();
				Thread.Sleep(10);
			}
			// Checked once more after the loop, so a label that appears on the last pass still
			// counts.
			return Find<Label>(page, delegate(Label l) { return l.Text == text; }) != null;
		}

		[Fact]
		public void AWrongPasswordShowsTheFailureAndStoresNothing()
		{
			// Read before the attempt, so a failed login can be shown to leave the stored token
			// unchanged.
			string token = AppSettings.Get<string>("AuthToken");
			using (Settings settings = new Settings(false))
			{
				settings.Show();
				Account page = Find<Account>(settings, delegate(Account a) { return true; });
				// The user name box is the one without a PasswordChar, and the password box is the
				// one with one.
				Find<TextBox>(page, delegate(TextBox t) { return t.PasswordChar == '\0'; }).Text = "bob";
				Find<TextBox>(page, delegate(TextBox t) { return t.PasswordChar != '\0'; }).Text = "not" + ProgramFixture.kPassword;
				Press(page, "Submit");

				Assert.True(Shows(page, "Authorisation failed. Verify username / password"));
				Assert.Equal(token, AppSettings.Get<string>("AuthToken"));
			}
		}

		[Fact]
		public void AStoredAccountIsVerifiedOnTheNextStart()
		{
			// A Save and Load round trip, so the token checked is the one a new start would read.
			AppSettings.Save();
			AppSettings.Load();
			Assert.False(string.IsNullOrEmpty(AppSettings.Get<string>(Twaddle.UI.Constants.Settings.Account.AuthToken, string.Empty)));

			// Emptied first, so the later check proves that ReloadInfoAsync set it.
			CurrentUserInfo.ScreenName = string.Empty;
			string verified = null;
			using (ManualResetEvent done = new ManualResetEvent(false))
			{
				// Both the success and the failure callback set the event, so a failure ends the
				// wait at once and leaves verified null.
				CurrentUserInfo.ReloadInfoAsync(delegate(IUser user) { verified = user.ScreenName; done.Set(); }, delegate { done.Set(); });
				Assert.True(done.WaitOne(15000));
			}
			Assert.Equal(ProgramFixture.kUser, verified);
			Assert.Equal(ProgramFixture.kUser, CurrentUserInfo.ScreenName);
		}

		[Fact]
		public void ClearThenSaveMakesTheNextStartAFirstRun()
		{
			string token = AppSettings.Get<string>("AuthToken");
			string secret = AppSettings.Get<string>("AuthSecret");
			try
			{
				// Stores the current account first, so only the Clear and Save below can empty the
				// stored token.
				AppSettings.Save();
				using (Settings settings = new Settings(false))
				{
					settings.Show();
					Account page = Find<Account>(settings, delegate(Account a) { return true; });
					Press(page, "Clear");
					Assert.True(Shows(page, "No account setup"));
					foreach (MenuItem item in settings.Menu.MenuItems)
					{
						if (item.Text == "Save")
						{
							item.PerformClick();
						}
					}
				}

				// The next start reads the stored settings before its account check.
				AppSettings.Load();
				Assert.True(string.IsNullOrEmpty(AppSettings.Get<string>(Twaddle.UI.Constants.Settings.Account.AuthToken, string.Empty)));
			}
			finally
			{
				// Puts the account back and saves it, so later tests in the collection can still
				// sign in.
				AppSettings.Set("AuthToken", token);
				AppSettings.Set("AuthSecret", secret);
				AppSettings.Save();
			}
		}
	}
}
