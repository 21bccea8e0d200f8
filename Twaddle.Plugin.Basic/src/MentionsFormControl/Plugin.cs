/*
 * Plugin descriptor that creates the Mentions form control, handing it the dependency resolver,
 * and reports fixed identity text and resource usage ratings.
 */
using System;
using Twaddle.Interface;

namespace Twaddle.Plugin.Basic.MentionsFormControl
{
    public class Plugin : IFormControlPlugin
    {
        public IFormControl InstantiateFormControl(IDependencyResolver resolver)
        {
            // Each call builds a new Mentions instance; this plugin keeps no state of its own
            // between calls.
            return new Mentions( resolver );
        }

        public string Id
        {
            get 
            {
                // The Id is a fixed string that matches this plugin's namespace.
                return "Twaddle.Plugin.Basic.MentionsFormControl";
            }
        }

        public string Name
        {
            get
            {
                return "Mentions interface";
            }
        }

        public string Description
        {
            get 
            {
                return "Interface to display recent mentions of your username";
            }
        }

        public IPluginConfiguration Configuration(IAppSettings settings)
        {
            // Returning null means the plugin has no configuration to offer.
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
    }
}
