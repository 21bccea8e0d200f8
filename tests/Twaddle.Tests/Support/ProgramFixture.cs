using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Twaddle.Interface;
using Twaddle.UI;
using Twaddle.UI.Controls.Settings;
using Xunit;
using static Twaddle.Tests.Configuration.SettingsForm;

namespace Twaddle.Tests.Support
{
	/// <summary>
	/// The program's own start as Program.Main runs it, on a thread of its own, against a fresh
	/// database beside the program and the stand-in server: the main form's constructor runs the
	/// splash's Startup, whose account check opens the Account page, where alice signs in as a user
	/// does. The program's parts are static, so every test that needs them shares this one start.
	/// </summary>
	public sealed class ProgramFixture : IDisposable
	{
		public const string kUser = "alice";
		public const string kPassword = "wonderland";

		public ProgramFixture()
		{
			Server = new StandInServer();
			DatabaseFile = Path.Combine(Twaddle.UI.Constants.Application.Path, "Twaddle.db3");
			File.Delete(DatabaseFile);

			Task signIn = Task.Run(new Action(SignIn));
			TaskCompletionSource<TwaddleForm> started = new TaskCompletionSource<TwaddleForm>();
			Thread program = new Thread(() =>
			{
				TwaddleForm form = new TwaddleForm();
				started.SetResult(form);
				Application.Run(form);
			});
			program.IsBackground = true;
			program.SetApartmentState(ApartmentState.STA);
			program.Start();
			signIn.Wait();
			Assert.True(started.Task.Wait(30000), "the start did not finish");
			Form = started.Task.Result;
		}

		/// <summary>
		/// Fills in the Account page once it shows, submits, and saves once it reads Success.
		/// </summary>
		private void SignIn()
		{
			Form settings = null;
			Plugins.WaitFor(() => (settings = Open()) != null);
			FirstRun = true;
			StoredStatuses = Database.ExecuteScalar<long>("select count(*) from Status");
			settings.Invoke(new MethodInvoker(() =>
			{
				Find<TextBox>(settings, "txtUsername").Text = kUser;
				Find<TextBox>(settings, "txtPassword").Text = kPassword;
				Find<Button>(settings, "btnSubmit").PerformClick();
			}));
			Plugins.WaitFor(() => Find<Label>(settings, "lblResult").Text == "Success");
			settings.Invoke(new MethodInvoker(() => Click(settings, "Save")));
		}

		private static Form Open()
		{
			try
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form is Twaddle.UI.Settings && form.Visible && form.IsHandleCreated)
					{
						return form;
					}
				}
			}
			catch (InvalidOperationException)
			{
			}
			return null;
		}

		public TwaddleForm Form { get; private set; }
		public StandInServer Server { get; private set; }
		public string DatabaseFile { get; private set; }
		public bool FirstRun { get; private set; }
		public long StoredStatuses { get; private set; }

		public IDependencyResolver Resolver
		{
			get { return Twaddle.UI.MiniDI.Container.Resolver; }
		}

		/// <summary>
		/// A request signed as one of the seeded users, through the program's own sign-in and OAuth;
		/// parameters come as name, value pairs.
		/// </summary>
		public string RequestAs(string user, string password, HTTPVerb verb, string url, params string[] parameters)
		{
			TokenDetails token;
			new XAuthCommand(user, password).Perform(out token);
			IHttpRequestContent content = Resolver.Resolve<IHttpRequestContent>();
			for (int i = 0; i < parameters.Length; i += 2)
			{
				content.AddParameter(parameters[i], parameters[i + 1]);
			}
			return Resolver.Resolve<IOAuth>().Request(new Uri(url), verb, token.Token, token.Secret, null, content);
		}

		public void Dispose()
		{
			Form.Invoke(new MethodInvoker(Form.Close));
			Server.Dispose();
		}
	}

	[CollectionDefinition("Program")]
	public class ProgramCollection : ICollectionFixture<ProgramFixture>
	{
	}
}
