/*
 * Builds the settings page for a menu plugin by wrapping its info, the plugin and the
 * configuration the plugin creates from the given settings.
 */
using System.Windows.Forms;
using OpenNETCF.Diagnostics;
using OpenNETCF.Windows.Forms;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.UI.MiniDI;
using Twaddle.UI.Utilities;

namespace Twaddle.UI.Controls.Settings
{
    class MenuPluginControlBuilder :
        IPluginControlBuilder<IMenuPlugin>
    {
        public Twaddle.Interface.IPluginConfiguration Configuration(Plugin info, IMenuPlugin plugin, IAppSettings settings)
        {
            return new MenuConfigurationWrapper(info, plugin, plugin.Configuration(settings), settings);
        }
    }
}
