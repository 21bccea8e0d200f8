/*
 * Builds the settings configuration for one plugin type from the plugin's info, its instance and
 * the app settings.
 */
using Twaddle.Interface;
using Twaddle.UI.Utilities;

namespace Twaddle.UI.Controls.Settings
{
    interface IPluginControlBuilder<TPlugin>
        where TPlugin : IPlugin
    {
        IPluginConfiguration Configuration(Plugin info, TPlugin plugin, IAppSettings settings);
    }
}
