using System;

namespace Twaddle.UI.MiniDI.Attributes
{
	/// <summary>
	/// Marks a class whose instances share their state, so one instance serves every caller.
	/// </summary>
	public class SingletonAttribute : Attribute
	{
	}
}
