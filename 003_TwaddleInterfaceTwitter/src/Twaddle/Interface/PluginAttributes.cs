using System;

namespace Twaddle.Interface
{
	public enum PluginCategory
	{
		Menu,
		FormControl
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class PluginCategoryAttribute : Attribute
	{
		private PluginCategory fCategory;

		public PluginCategoryAttribute(PluginCategory category)
		{
			fCategory = category;
		}

		public PluginCategory Category
		{
			get { return fCategory; }
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class PluginDescriptionAttribute : Attribute
	{
		private string fDescription;

		public PluginDescriptionAttribute(string description)
		{
			fDescription = description;
		}

		public string Description
		{
			get { return fDescription; }
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class PluginNetDisplayNameAttribute : Attribute
	{
		private string fName;

		public PluginNetDisplayNameAttribute(string name)
		{
			fName = name;
		}

		public string Name
		{
			get { return fName; }
		}
	}
}
