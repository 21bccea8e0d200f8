/*
 * Wraps a task plugin's own configuration control beneath a refresh-interval spinner and presents
 * both as one IPluginConfiguration. The constructor reads the interval from settings, falling back
 * to the plugin's default. When no inner configuration is given, it uses a no-op one. It docks the
 * inner control into the container panel and forwards the inner control's validity changes. Save
 * writes the interval and then delegates to the inner configuration.
 */
using System.Windows.Forms;
using Twaddle.Interface;
using Twaddle.UI.Utilities;
namespace Twaddle.UI.Controls.Settings
{
	public partial class TaskConfigurationWrapper 
		: UserControl, Twaddle.Interface.IPluginConfiguration
	{
		private Twaddle.UI.Utilities.Plugin fPlugin;
		private IPluginConfiguration fInner;


		public TaskConfigurationWrapper(Twaddle.UI.Utilities.Plugin info, ITaskPlugin plugin, IPluginConfiguration inner, IAppSettings settings)
		{
			fPlugin = info;
			fInner = inner;
			
			if (fInner == null)
				fInner = new NopPluginConfiguration();

			InitializeComponent();

			// The designer caps the spinner at 360, and NumericUpDown throws when Value is set
			// outside its range.
			this.nudRefreshInterval.Value = settings.Get<int>(Constants.Settings.Plugins.Task.IntervalKey(info), plugin.DefaultInterval);

			this.pnlContainer.Controls.Add(fInner.Interface);
			fInner.Interface.Dock = DockStyle.Fill;
			fInner.ValidConfigurationChanged += InnerValidConfigurationChanged;
		}

		/// <summary>
		/// Passes a change in the inner configuration's validity on as this wrapper's own.
		/// </summary>
		private void InnerValidConfigurationChanged(IPluginConfiguration config, bool isValid)
		{
			// The inner flag is ignored and validity is recomputed, so the interval also counts.
			if (ValidConfigurationChanged != null)
				ValidConfigurationChanged(this, IsValidConfiguration());
		}

		#region IPluginConfiguration Members

		public event Twaddle.Interface.IPluginConfigurationHandlers.ValidConfigurationChangedHander ValidConfigurationChanged;

		public void Save(Twaddle.Interface.IAppSettings settings)
		{
			settings.Set<int>(Constants.Settings.Plugins.Task.IntervalKey(fPlugin), (int)nudRefreshInterval.Value);
			fInner.Save(settings);
		}

		public bool IsValidConfiguration()
		{
			return nudRefreshInterval.Value >= 0 
				&& fInner.IsValidConfiguration();
		}
		
		public UserControl Interface
		{
			get { return this; }
		}

		#endregion
	}
}
