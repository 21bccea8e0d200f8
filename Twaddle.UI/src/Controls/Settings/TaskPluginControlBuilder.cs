/*
 * Makes the settings entry for a task plugin by wrapping the plugin's own configuration, built
 * from the given settings, together with its info and the settings.
 */
using Twaddle.Interface;
using System.Windows.Forms;
using Twaddle.UI.Utilities;

namespace Twaddle.UI.Controls.Settings
{
    class TaskPluginControlBuilder : IPluginControlBuilder<ITaskPlugin>
    {
        public IPluginConfiguration Configuration(Plugin info, ITaskPlugin plugin, IAppSettings settings)
        {
            return new TaskConfigurationWrapper(info, plugin, plugin.Configuration(settings), settings);
        }
    }
}
