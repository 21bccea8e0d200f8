/*
 * Plugin descriptor for tagging tweets with a location derived from mobile phone tower
 * information. It creates the post-form Control, handing it the dependency resolver, and reports
 * fixed identity text and usage ratings. Data and memory are rated Medium, CPU and battery Low,
 * and storage None.
 */
using System;
using System.Linq;
using Twaddle.Interface;

namespace Twaddle.Plugin.Basic.MobileGeoPostFormControl
{
    /// <summary>
    /// No access modifier is given, so the class is internal to its assembly.
    /// </summary>
    class Plugin : IPostFormControlPlugin
    {
        public IPostFormControl InstantiateControl(IDependencyResolver resolver)
        {
            // A new Control is built on each call; the plugin itself holds no state.
            return new Control(resolver);
        }

        public string Id
        {
            get
            {
                return "Twaddle.Plugin.Basic.MobileGeoPostFormControl";
            }
        }

        public string Name
        {
            get
            {
                return "Mobile Tower based Geo-location";
            }
        }

        public string Description
        {
            get
            {
                return "Tags Tweets based on location information derived from mobile phone tower information";
            }
        }

        public IPluginConfiguration Configuration(IAppSettings settings)
        {
            // Returning null means there is no configuration for this plugin.
            return null;
        }

        public UsageAmount Data
        {
            get
            {
                return UsageAmount.Medium;
            }
        }

        public UsageAmount Memory
        {
            get
            {
                return UsageAmount.Medium;
            }
        }

        public UsageAmount CPU
        {
            get
            {
                return UsageAmount.Low;
            }
        }

        public UsageAmount Battery
        {
            get
            {
                return UsageAmount.Low;
            }
        }

        public UsageAmount Storage
        {
            get
            {
                return UsageAmount.None;
            }
        }
    }
}
