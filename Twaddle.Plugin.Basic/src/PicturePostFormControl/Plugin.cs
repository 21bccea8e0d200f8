/*
 * Registers the picture upload post-form control as a plugin. It describes itself with a fixed id,
 * name and description, rates its own data, memory, CPU, battery and storage use, and builds a new
 * Control from the given resolver each time one is requested.
 */
using System;
using Twaddle.Interface;

namespace Twaddle.Plugin.Basic.PicturePostFormControl
{
	public class Plugin: IPostFormControlPlugin
	{
		#region IPostFormControlPlugin Members

		public IPostFormControl InstantiateControl(IDependencyResolver resolver)
		{
			return new Control(resolver);
		}

		#endregion

		#region IPlugin Members

		public string Id
		{
			get { return "Twaddle.Plugin.Basic.PicturePostFormControl"; }
		}

		public string Name
		{
			get { return "Picture Upload"; }
		}

		public string Description
		{
			get
			{
				return "Interface for selecting, and taking, images to upload to picture sharing services";
			}
		}

		public IPluginConfiguration Configuration(IAppSettings settings)
		{
			// Returns null; this plugin offers no configuration object for the given settings.
			return null;
		}

		public UsageAmount Data
		{
			get { return UsageAmount.Minimal; }
		}

		public UsageAmount Memory
		{
			get { return UsageAmount.Huge; }
		}

		public UsageAmount CPU
		{
			get { return UsageAmount.High; }
		}

		public UsageAmount Battery
		{
			get { return UsageAmount.High; }
		}

		public UsageAmount Storage
		{
			get { return UsageAmount.Huge; }
		}

		#endregion
	}
}
