/*
 * Stands in for a plugin that has nothing to configure: it reports its configuration as valid,
 * saves no settings, and shows an empty UserControl as its interface.
 */
using System.Windows.Forms;
using Twaddle.Interface;
using Twaddle.UI.Controls;

namespace Twaddle.UI.Controls.Settings
{
    class NopPluginConfiguration : IPluginConfiguration
    {
        UserControl fControl = new UserControl();

        #region IPluginConfiguration Members

        public event Twaddle.Interface.IPluginConfigurationHandlers.ValidConfigurationChangedHander ValidConfigurationChanged;

        public void Save(Twaddle.Interface.IAppSettings settings)
        {
            // Do nothing
        }

        public bool IsValidConfiguration()
        {
            return true;
        }

        public UserControl Interface
        {
            get { return fControl; }
        }

        #endregion

    }
}
