using System;

namespace Twaddle.Interface
{
	public enum PluginCategory
	{
		Menu,
		FormControl
	}

	/// <summary>
	/// The plugin attributes describe a plugin class; nothing reads them back.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class PluginCategoryAttribute : Attribute
	{
		public PluginCategoryAttribute(PluginCategory category)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class PluginDescriptionAttribute : Attribute
	{
		public PluginDescriptionAttribute(string description)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class PluginNetDisplayNameAttribute : Attribute
	{
		public PluginNetDisplayNameAttribute(string name)
		{
		}
	}
}
