/*
 * Registers the form control that shows the user's own recent tweets: InstantiateFormControl
 * builds a CurrentUserTimeline from the resolver it is given, and the other members report a fixed
 * Id, name and description, no configuration object and constant usage ratings.
 */
using Twaddle.Interface;

namespace Twaddle.Plugin.Basic.CurrentUserTimelineFormControl
{
    public class Plugin : IFormControlPlugin
    {
        #region IFormControlPlugin Members

        public IFormControl InstantiateFormControl(IDependencyResolver resolver)
        {
            // A new control is built on every call and the resolver is passed straight through;
            // the plugin keeps no reference to either, so it holds no state between calls.
            return new CurrentUserTimeline(resolver);
        }

        #endregion

        #region IPlugin Members

        public string Id
        {
            get { return "Twaddle.Plugin.Basic.CurrentUserTimelineFormControl"; }
        }

        public string Name
        {
            get { return "Your tweets"; }
        }

        public string Description
        {
            get { return "Interface to display your recent tweets"; }
        }

        public IPluginConfiguration Configuration(IAppSettings settings)
        {
            // Returns null instead of a configuration object.
            return null;
        }

        /// <summary>
        /// The usage ratings are constants: no data or storage use, medium memory and CPU, low
        /// battery.
        /// </summary>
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
            get { return UsageAmount.Medium; }
        }

        public UsageAmount Battery
        {
            get { return UsageAmount.Low; }
        }

        public UsageAmount Storage
        {
            get { return UsageAmount.None; }
        }

        #endregion

    }
}
