using Twaddle.Interface;
using Twaddle.UI.Controls;
using Twaddle.UI.MiniDI;

namespace Twaddle.UI.Utilities
{
	/// <summary>
	/// A plugin's view of the main form. Each plugin container gets its own bridge, which knows
	/// the plugin's form control through the wrapper registered in that container.
	/// </summary>
	internal class FormHostBridge : IFormControlHost
	{
		private ITwaddleFormControlHost fHost;
		private IDependencyResolver fResolver;
		private bool fAllowRefresh = true;

		public FormHostBridge(ITwaddleFormControlHost host, IDependencyResolver pluginResolver)
		{
			fHost = host;
			fResolver = pluginResolver;
		}

		#region IFormControlHost Members

		/// <summary>
		/// The host only acts on it while the plugin's control is the one shown.
		/// </summary>
		public bool AllowRefresh
		{
			get { return fAllowRefresh; }
			set
			{
				fAllowRefresh = value;
				fHost.EnableRefresh(fResolver.Resolve<IDependencyWrapper<IFormControl>>().Target, value);
			}
		}

		#endregion

		#region IGuiScaleInfo Members

		/// <summary>
		/// Handlers are added to the host itself, so they are called with the host as sender.
		/// </summary>
		public event GuiScaleInfoHandler.ScaleChangedHandler ScaleChanged
		{
			add { fHost.ScaleChanged += value; }
			remove { fHost.ScaleChanged -= value; }
		}

		public float ScaleX
		{
			get { return fHost.ScaleX; }
		}

		public float ScaleY
		{
			get { return fHost.ScaleY; }
		}

		#endregion
	}
}
