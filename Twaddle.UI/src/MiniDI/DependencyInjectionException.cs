using System;

namespace Twaddle.UI.MiniDI
{
	/// <summary>
	/// The type and name are already registered in this container.
	/// </summary>
	public class DependencyInjectionException : Exception
	{
	}
}
