using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Twaddle.Common.UI;
using Twaddle.Interface;
using Twaddle.UI.Events;
using Twaddle.UI.MiniDI;
using Twaddle.UI.Utilities;
using Xunit;

namespace Twaddle.Tests.Support
{
	/// <summary>
	/// The plug-ins as the program makes them (tasks as PeriodicUpdater.Manager.RegisterTasks,
	/// views as TwaddleForm.SetupPlugins, the event responders the start made), and their work
	/// run on the program's command queue.
	/// </summary>
	public static class Plugins
	{
		private static readonly TimeSpan kWait = TimeSpan.FromSeconds(20);

		public static Twaddle.UI.Utilities.Plugin Info<T>(string id) where T : IPlugin
		{
			foreach (Twaddle.UI.Utilities.Plugin info in PluginFinder.Plugins<T>())
			{
				if (info.Id == id)
				{
					return info;
				}
			}
			throw new ArgumentException(id);
		}

		public static ITaskPlugin TaskPlugin(string id)
		{
			Twaddle.UI.Utilities.Plugin info = Info<ITaskPlugin>(id);
			ITaskPlugin plugin = info.CreateInstance<ITaskPlugin>();
			plugin.Initialise(Container.ResolverFor(info, plugin));
			return plugin;
		}

		/// <summary>
		/// The event responder the start made, which answers the events raised.
		/// </summary>
		public static IEventResponderPlugin Responder(string id)
		{
			IEnumerable<IEventResponderPlugin> started = (IEnumerable<IEventResponderPlugin>)typeof(EventResponderManager)
				.GetField("fPlugin", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			return started.First(plugin => plugin.GetType() == Info<IEventResponderPlugin>(id).Type);
		}

		/// <summary>
		/// A view made on the program's UI thread, as SetupPlugins makes it.
		/// </summary>
		public static IFormControl View(string id)
		{
			Twaddle.UI.Utilities.Plugin info = Info<IFormControlPlugin>(id);
			IFormControlPlugin plugin = info.CreateInstance<IFormControlPlugin>();
			IDependencyInjector injector = null;
			IDependencyResolver resolver = Container.ResolverFor(info, plugin, ref injector);
			IFormControl control = null;
			OnUIThread(() => control = plugin.InstantiateFormControl(resolver));
			injector.Inject<IDependencyWrapper<IFormControl>>(new DelegateBuilder<IDependencyWrapper<IFormControl>>(
				(localResolver, name) => new DependencyWrapper<IFormControl>(control)));
			return control;
		}

		/// <summary>
		/// The view's preload on the queue, handed to the view as the main form does.
		/// </summary>
		public static IFormControl Preloaded(IFormControl view)
		{
			object result = Run(new BackgroundPreloadTaskCommand(view.PreloadTask()));
			view.PreloadCompleted(result);
			return view;
		}

		/// <summary>
		/// A task as Refresh runs it; returns once the events it raised have reached their listeners.
		/// </summary>
		public static void Run(ITask task)
		{
			Run(new BackgroundTaskCommand<int>(task));
			Drain();
		}

		public static T Run<T>(ICommand<T> command)
		{
			T result = default(T);
			Exception error = null;
			using (ManualResetEvent done = new ManualResetEvent(false))
			{
				Container.Resolver.Resolve<ICommandQueue>().Queue<T, int>(command, 0,
					(c, data, r) => { result = r; done.Set(); },
					(c, data) => { error = new Exception(c.Id + " failed"); done.Set(); },
					(c, data, ex) => { error = ex; done.Set(); });
				Assert.True(done.WaitOne(kWait), command.Id);
			}
			if (error != null)
			{
				throw error;
			}
			return result;
		}

		/// <summary>
		/// Waits until everything queued so far has run.
		/// </summary>
		public static void Drain()
		{
			Run(new BackgroundDelegateCommand<int>(() => { }));
		}

		/// <summary>
		/// Runs on the program's UI thread, where the forms it opens run: a timer started there
		/// ticks while one of them is up.
		/// </summary>
		public static void OnUIThread(MethodInvoker action)
		{
			Container.Resolver.Resolve<IUIThread>().Execute(action);
		}

		/// <summary>
		/// Waits for a condition that work on the queue brings about.
		/// </summary>
		public static void WaitFor(Func<bool> condition)
		{
			DateTime end = DateTime.Now.Add(kWait);
			while (!condition())
			{
				Assert.True(DateTime.Now < end, "timed out");
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// The texts a view's list shows, top first; name picks one list of a view that has several.
		/// </summary>
		public static List<string> Shown(IFormControl view, string name = null)
		{
			List<string> shown = new List<string>();
			foreach (Control control in view.UserControl.Controls)
			{
				StatusListBox list = control as StatusListBox;
				if (list != null && (name == null || list.Name == name))
				{
					for (int i = 0; i < list.CountItems(); ++i)
					{
						shown.Add(((StatusListControlItem)list.ItemAt(i)).Text);
					}
				}
			}
			return shown;
		}
	}
}
