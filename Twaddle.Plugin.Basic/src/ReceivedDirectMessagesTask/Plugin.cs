/*
 * Registers the received direct message task with the host. Initialise keeps the resolver, and
 * InstantiateTask hands it to each new Task. Initialise must run first, because the Task
 * constructor resolves its services from that resolver straight away. The other members give the
 * plugin's identity and its usage ratings.
 */
using System;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Twitter.Types;

namespace Twaddle.Plugin.Basic.ReceivedDirectMessagesTask
{
    /// <summary>
    /// Schedules the received direct message task, by default every 15 units of the scheduler's
    /// interval.
    /// </summary>
    public class Plugin : ITaskPlugin
    {
        /// <summary>
        /// Shared by every task this plugin creates; null until Initialise runs.
        /// </summary>
        private IDependencyResolver fResolver;

        #region ITaskPlugin Members

        public int DefaultInterval
        {
            get { return 15; }
        }

        public void Initialise(IDependencyResolver resolver)
        {
            fResolver = resolver;
        }

        /// <summary>
        /// Each call makes a new task that shares the plugin's resolver.
        /// </summary>
        public ITask InstantiateTask()
        {
            return new Task(fResolver);
        }

        public string Id
        {
            get { return "Twaddle.Plugin.Basic.ReceivedDirectMessagesTask"; }
        }

        public string Name
        {
            get { return "Received Direct Messages"; }
        }

        public string Description
        {
            get { return "Retrieves Direct Messages sent to you"; }
        }

        /// <summary>
        /// Null means the plugin offers no configuration page.
        /// </summary>
        public IPluginConfiguration Configuration(IAppSettings settings)
        {
            return null;
        }

        public UsageAmount Data
        {
            get { return UsageAmount.Low; }
        }

        public UsageAmount Memory
        {
            get { return UsageAmount.Minimal; }
        }

        public UsageAmount CPU
        {
            get { return UsageAmount.Low; }
        }

        /// <summary>
        /// Battery is the only rating set to Medium; data and CPU are Low, and memory and storage
        /// are Minimal.
        /// </summary>
        public UsageAmount Battery
        {
            get { return UsageAmount.Medium; }
        }

        public UsageAmount Storage
        {
            get { return UsageAmount.Minimal; }
        }

        #endregion
    }
}
