using System.Windows.Forms;

namespace Twaddle.Interface
{
	public static class IPluginConfigurationHandlers
	{
		public delegate void ValidConfigurationChangedHander(IPluginConfiguration config, bool isValid);
	}

	/// <summary>
	/// A plugin's settings page; Interface is the control shown to the user.
	/// </summary>
	public interface IPluginConfiguration
	{
		event IPluginConfigurationHandlers.ValidConfigurationChangedHander ValidConfigurationChanged;

		void Save(IAppSettings settings);
		bool IsValidConfiguration();
		UserControl Interface { get; }
	}
}
