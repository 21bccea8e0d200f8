/*
 * Finds each event responder plugin and keeps those that settings enable. Each kept plugin is
 * initialised with a resolver made for that plugin, then added to a static list that the class
 * keeps.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Twaddle.Interface;
using Twaddle.UI.Controls;
using Twaddle.UI.MiniDI;
using Twaddle.UI.Utilities;

namespace Twaddle.UI.Events
{
    static class EventResponderManager
    {
        static List<IEventResponderPlugin> fPlugin = new List<IEventResponderPlugin>();

        #region Initialisation

        public static void Init(Control mainThread, ITwaddleFormControlHost host)
        {
            foreach (var info in PluginFinder.Plugins<IEventResponderPlugin>())
            {
                // A plugin with no stored enable setting counts as enabled.
                if (AppSettings.Get(Constants.Settings.Plugins.EnableKey(info), true))
                {
                    IEventResponderPlugin plugin = info.CreateInstance<IEventResponderPlugin>();

                    // If creating the instance returns null, the plugin is skipped and not kept.
                    if (plugin != null)
                    {
                        plugin.Initialise(Container.ResolverFor(info, plugin));
                        fPlugin.Add(plugin);
                    }
                }
            }
        }

        #endregion
    }
}
