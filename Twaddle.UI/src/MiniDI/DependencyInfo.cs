using System;
using Twaddle.Interface;

namespace Twaddle.UI.MiniDI
{
	/// <summary>
	/// One registration: the type and name it answers to and the builder that makes it.
	/// </summary>
	public class DependencyInfo
	{
		private Type fType;
		private string fName;
		private object fBuilder;

		public DependencyInfo(Type type, string name)
		{
			fType = type;
			fName = name;
		}

		public void Builder<TDependency>(IDependencyBuilder<TDependency> builder)
			where TDependency : IDependency
		{
			fBuilder = builder;
		}

		public object Create<TDependency>(IDependencyResolver resolver)
			where TDependency : IDependency
		{
			return ((IDependencyBuilder<TDependency>)fBuilder).Build(resolver, fName);
		}

		/// <summary>
		/// A Type matches the registered type and a string the registered name; another entry is
		/// equal when both match.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is Type)
				return fType == (Type)obj;

			if (obj is string)
				return fName == (string)obj;

			DependencyInfo other = obj as DependencyInfo;
			return other != null && fType == other.fType && fName == other.fName;
		}
	}
}
