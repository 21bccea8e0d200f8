/*
 * Describes the friends form control plugin and creates a Friends control from the resolver it is
 * given. It offers no configuration, returning null, and declares no data or storage use, with
 * medium memory and CPU.
 */
using System;
using Twaddle.Interface;

namespace Twaddle.Plugin.Basic.FriendsFormControl
{
	public class Plugin : IFormControlPlugin
	{
		#region IControlPlugin Members

		public IFormControl InstantiateFormControl(IDependencyResolver resolver)
		{
			// A new instance is returned on every call.
			return new Friends(resolver);
		}

		public string Id
		{
			get { return "Twaddle.Plugin.Basic.FriendsFormControl"; }
		}

		public string Name
		{
			get { return "Friends interface"; }
		}

		public string Description
		{
			get { return "Interface to display the last tweet from each of the people you follow"; }
		}

		public IPluginConfiguration Configuration(IAppSettings settings)
		{
			return null;
		}

		public UsageAmount Data
		{
			get { return UsageAmount.None; }
		}

		public UsageAmount Memory
		{
			get { return UsageAmount.Medium; }
		}

		public UsageAmount CPU
		{
			get { return UsageAmount.Medium; }
		}

		public UsageAmount Battery
		{
			get { return UsageAmount.Low; }
		}

		public UsageAmount Storage
		{
			get { return UsageAmount.None; }
		}

		#endregion
	}
}
