using System;
using System.Drawing;
using System.IO;
using OpenNETCF.Drawing.Imaging;
using Twaddle.Interface;
using Twaddle.UI;
using Twaddle.UI.Controls;
using Twaddle.UI.Controls.Settings;
using Xunit;

namespace Twaddle.Tests.Support
{
	/// <summary>
	/// The program's start as SplashForm.Startup runs it, against a fresh database beside the
	/// program and the stand-in server, up to the account check; then signs in as alice. The
	/// program's parts are static, so every test that needs them shares this one start.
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

			Host = new TestHost();
			Twaddle.UI.MiniDI.Container.Init(Host, Host);
			Database.Init();
			AppSettings.InitialLoad();
			Twaddle.UI.CommandQueue.Manager.Init();
			Twaddle.UI.Events.SourceManager.Init();
			Twaddle.UI.Utilities.PluginFinder.Init();
			FirstRun = string.IsNullOrEmpty(AppSettings.Get<string>(Twaddle.UI.Constants.Settings.Account.AuthToken, string.Empty));
			StoredStatuses = Database.ExecuteScalar<long>("select count(*) from Status");

			TokenDetails token;
			new XAuthCommand(kUser, kPassword).Perform(out token);
			AppSettings.Set("AuthToken", token.Token);
			AppSettings.Set("AuthSecret", token.Secret);
			CurrentUserInfo.ReloadInfo();
		}

		public StandInServer Server { get; private set; }
		public TestHost Host { get; private set; }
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
			Twaddle.UI.CommandQueue.Manager.Finalise();
			Server.Dispose();
		}
	}

	[CollectionDefinition("Program")]
	public class ProgramCollection : ICollectionFixture<ProgramFixture>
	{
	}

	/// <summary>
	/// Stands where the main form is for the program's parts: scale 1, no icons, and the caller's
	/// thread as the UI thread.
	/// </summary>
	public class TestHost : ITwaddleFormControlHost, IUIThread
	{
		public event GuiScaleInfoHandler.ScaleChangedHandler ScaleChanged { add { } remove { } }
		public float ScaleX { get { return 1; } }
		public float ScaleY { get { return 1; } }
		public Image GetIcon(long key) { return null; }
		public IImage GetAttributeIcon(string key) { return null; }
		public bool CallerMustDisposeIcon { get { return false; } }
		public void EnableRefresh(IFormControl control, bool enable) { }
		public IPostFormHandler PostFormHandler { get { return new NopPostFormHandler(); } }
		public ISendDirectMessageFormHandler SendDirectMessageHandler { get { return new NopSendDirectMessageFormHandler(); } }
		public void Execute(Delegate method, params object[] args) { method.DynamicInvoke(args); }
	}
}
