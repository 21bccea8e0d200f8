/*
 * Registers the friends-list task: Initialise keeps the resolver that InstantiateTask hands to
 * every new Task, so tasks made before Initialise get a null resolver, and the other members
 * return fixed descriptive values.
 */
using System;
using System.Collections.Generic;
using Twaddle.Interface;

namespace Twaddle.Plugin.Basic.FriendsTask
{
    /// <summary>
    /// Schedules the friends list task, by default every 30 units of the scheduler's interval.
    /// </summary>
    public class Plugin : ITaskPlugin
    {
        /// <summary>
        /// Written only by Initialise; a later call replaces it for tasks created afterwards.
        /// </summary>
        private IDependencyResolver fResolver;

        #region ITaskPlugin Members

        public int DefaultInterval
        {
            get { return 30; }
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
            get { return "Twaddle.Plugin.Basic.FriendsTask"; }
        }

        public string Name
        {
            get { return "Friends List"; }
        }

        public string Description
        {
            get { return "Retrieves your the last tweet for all of the people you follow"; }
        }

        /// <summary>
        /// Returns null whatever settings are passed, so there is no configuration object for this
        /// plugin.
        /// </summary>
        public IPluginConfiguration Configuration(IAppSettings settings)
        {
            return null;
        }

        /// <summary>
        /// The five usage ratings are constants and do not change with how often or how much the
        /// task runs.
        /// </summary>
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
            get { return UsageAmount.Medium; }
        }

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
