/*
 * Supplies a form-control plugin that builds a DirectMessage control from the resolver it is
 * handed, and reports fixed metadata and resource-usage ratings for that control.
 */
using System;
using Twaddle.Interface;

namespace Twaddle.Plugin.Basic.DirectMessagesFormControl
{
    #region Plugin
    public class Plugin : IFormControlPlugin
    {
        #region Implementation
        #endregion

        #region IFormControlPlugin Members

        /// <summary>
        /// Each call constructs a new control and passes the caller's resolver through unchanged,
        /// so nothing is cached between calls.
        /// </summary>
        public IFormControl InstantiateFormControl(IDependencyResolver resolver)
        {
            return new DirectMessage(resolver);
        }

        #endregion

        #region IPlugin Members

        /// <summary>
        /// A fixed identifier that matches this class's namespace.
        /// </summary>
        public string Id
        {
            get { return "Twaddle.Plugin.Basic.DirectMessagesFormControl"; }
        }

        public string Name
        {
            get { return "Direct Messages interface"; }
        }

        public string Description
        {
            get { return "Interface for viewing sent and received direct messages"; }
        }

        /// <summary>
        /// The settings argument is ignored and callers always receive null.
        /// </summary>
        public IPluginConfiguration Configuration(IAppSettings settings)
        {
            return null;
        }

        public UsageAmount Data
        {
            get { return UsageAmount.None; }
        }

        public UsageAmount Memory
        {
            get { return UsageAmount.Medium; }
        }

        public UsageAmount CPU
        {
            get { return UsageAmount.High; }
        }

        public UsageAmount Battery
        {
            get { return UsageAmount.Medium; }
        }

        public UsageAmount Storage
        {
            get { return UsageAmount.None; }
        }

        #endregion
    }
    #endregion
}
