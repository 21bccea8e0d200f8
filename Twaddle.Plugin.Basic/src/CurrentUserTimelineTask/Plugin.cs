/*
 * Registers the task that fetches the current user's own timeline. The host first calls Initialise
 * with a resolver, which is kept and passed to every Task that InstantiateTask creates, so
 * Initialise must run before any task is created. The plugin offers no configuration control and
 * reports fixed usage ratings for data, memory, CPU, battery and storage.
 */
using Twaddle.Interface;
using System;
namespace Twaddle.Plugin.Basic.CurrentUserTimelineTask
{
	public class Plugin : ITaskPlugin
	{
		private IDependencyResolver fResolver;

		#region ITaskPlugin Members

		/// <summary>
		/// Returns 15 as the default interval between runs; the caller decides the unit.
		/// </summary>
		public int DefaultInterval
		{
			get { return 15; }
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
			get { return "Twaddle.Plugin.Basic.CurrentUserTimelineTask"; }
		}

		public string Name
		{
			get { return "Current User Timeline"; }
		}

		public string Description
		{
			get { return "Retrieves your updates"; }
		}

		/// <summary>
		/// No configuration control is supplied; null is returned whatever settings are passed in.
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
