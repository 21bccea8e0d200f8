using System.Collections.Generic;
using Twaddle.Interface.Twitter;

namespace Twaddle.Interface
{
	/// <summary>
	/// Offers menu entries for a subject; null or an empty collection offers nothing.
	/// </summary>
	public interface IMenuPlugin : IPlugin
	{
		void Init(IDependencyResolver resolver);
		MenuLocation DefaultLocation { get; }

		ICollection<IMenuItemInfo> Items(string text);
		ICollection<IMenuItemInfo> Items(IStatus status);
		ICollection<IMenuItemInfo> Items(IUser user);
		ICollection<IMenuItemInfo> Items(IDirectMessage message);
		ICollection<IMenuItemInfo> Items(IPendingTweet pending);
		ICollection<IMenuItemInfo> Items(IPendingDirectMessage pending);
	}
}
