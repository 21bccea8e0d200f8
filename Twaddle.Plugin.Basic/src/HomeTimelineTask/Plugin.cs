/*
 * Registers the home timeline task with the host. Initialise stores the resolver, and
 * InstantiateTask passes it to each new Task, so Initialise has to be called before any task is
 * created. No configuration control is offered, and the usage ratings are fixed values.
 */
using Twaddle.Interface;

namespace Twaddle.Plugin.Basic.HomeTimelineTask
{
	public class Plugin : ITaskPlugin
	{
		private IDependencyResolver fResolver;

		#region ITaskPlugin Members

		/// <summary>
		/// The default interval is 30, twice the value used by the current user timeline plugin.
		/// </summary>
		public int DefaultInterval
		{
			get { return 30; }
		}

		public void Initialise(IDependencyResolver resolver)
		{
			fResolver = resolver;
		}

		public ITask InstantiateTask()
		{
			return new Task(fResolver);
		}

		#endregion

		#region IPlugin Members

		public string Id
		{
			get { return "Twaddle.Plugin.Basic.HomeTimelineTask"; }
		}

		public string Name
		{
			get { return "Home Timeline"; }
		}

		public string Description
		{
			get { return "Retrieves your homeline: Recent updates from people you follow as well as their retweets"; }
		}

		/// <summary>
		/// Returns null whatever settings are passed; this plugin has no configuration control.
		/// </summary>
		public IPluginConfiguration Configuration(IAppSettings settings)
		{
			return null;
		}

		/// <summary>
		/// Amount of data bandwidth usage, Between 0 and 3
		/// </summary>
		public UsageAmount Data
		{
			get { return UsageAmount.Medium; }
		}

		/// <summary>
		/// Amount of Memory Usage, Between 0 and 3
		/// </summary>
		public UsageAmount Memory
		{
			get { return UsageAmount.Low; }
		}

		/// <summary>
		/// Amount of CPU Usage, Between 0 and 3
		/// </summary>
		public UsageAmount CPU
		{
			get { return UsageAmount.Medium; }
		}

		public UsageAmount Battery
		{
			get { return UsageAmount.High; }
		}

		public UsageAmount Storage
		{
			get { return UsageAmount.Low; }
		}
		#endregion
	}
}
