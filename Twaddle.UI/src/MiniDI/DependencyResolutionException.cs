using System;

namespace Twaddle.UI.MiniDI
{
	/// <summary>
	/// Nothing is registered under the type and name asked for.
	/// </summary>
	public class DependencyResolutionException : Exception
	{
	}
}
