/*
 * Registers the task that retrieves recently sent Direct Messages. Initialise stores the resolver,
 * and each InstantiateTask call wraps it in a new Task; the other members return fixed values.
 */
using Twaddle.Interface;

namespace Twaddle.Plugin.Basic.SentDirectMessagesTask
{
    public class Plugin : ITaskPlugin
    {
        /// <summary>
        /// Set only by Initialise; InstantiateTask passes it on without checking it.
        /// </summary>
        private IDependencyResolver fResolver;

        #region ITaskPlugin Members

        public int DefaultInterval
        {
            // The interval is a fixed 30; its unit is whatever the task scheduler expects.
            get { return 30; }
        }

        #endregion

        #region IPlugin Members

        public void Initialise(IDependencyResolver resolver)
        {
            fResolver = resolver;
        }

        /// <summary>
        /// Initialise must run first, otherwise the task is built with a null resolver.
        /// </summary>
        public ITask InstantiateTask()
        {
            return new Task(fResolver);
        }

        public string Id
        {
            get { return "Twaddle.Plugin.Basic.SendDirectMessagesTask"; }
        }

        public string Name
        {
            get { return "Sent Direct Messages"; }
        }

        public string Description
        {
            get { return "Retrieves the recently sent Direct Messages"; }
        }

        public IPluginConfiguration Configuration(IAppSettings settings)
        {
            return null;
        }

        /// <summary>
        /// Ratings are constants: medium data and CPU, low memory and storage, high battery.
        /// </summary>
        public UsageAmount Data
        {
            get { return UsageAmount.Medium; }
        }

        public UsageAmount Memory
        {
            get { return UsageAmount.Low; }
        }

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
