/*
 * Scans each subdirectory of the plugin path for DLLs whose file name contains ".Plugin.", loads
 * them, and records each public concrete type that implements one of the listed plugin interfaces
 * under that interface. Init must run before Plugins<T>, which looks up the list for T and throws
 * for an interface that isn't listed.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using Twaddle.Interface;

namespace Twaddle.UI.Utilities
{
	public static class PluginFinder
	{
		private const string kPluginNameFilter = ".Plugin.";

		private static Dictionary<Type, List<Plugin>> fPlugin = new Dictionary<Type, List<Plugin>>();

		public static void Init()
		{
			Type[] types =
			{
				typeof(ITaskPlugin),
				typeof(IFormControlPlugin),
				typeof(IEventResponderPlugin),
				typeof(IMenuPlugin),
				typeof(IPostFormControlPlugin),
				typeof(IPendingItemProcessorPlugin),
				typeof(ISendMessageFormControlPlugin),
			};
			foreach (Type t in types)
			{
				fPlugin[t] = new List<Plugin>();
			}

			// With no plugin directory, every listed interface still gets an empty list.
			if (Directory.Exists(Constants.Application.PluginPath))
			{
				foreach (string dir in Directory.GetDirectories(Constants.Application.PluginPath))
				{
					foreach (string file in Directory.GetFiles(dir, "*.dll"))
					{
						if (file.IndexOf(kPluginNameFilter, StringComparison.InvariantCultureIgnoreCase) > -1)
						{
							Assembly lib = Assembly.LoadFrom(file);
							Type[] assemblyTypes = lib.GetTypes();
							foreach (Type t in assemblyTypes)
							{
								if (t.IsPublic && !t.IsInterface && !t.IsAbstract)
								{
									Type[] ifaces = t.GetInterfaces();
									// A type implementing several listed interfaces is added once
									// under each of them.
									foreach (Type inner in ifaces)
									{
										foreach (Type candidate in types)
										{
											if (inner == candidate)
											{
												fPlugin[candidate].Add(new Plugin(lib, t));
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		public static IList<Plugin> Plugins<T>()
			where T : IPlugin
		{
			return fPlugin[typeof(T)];
		}
	}
}
