using System.Collections.Generic;
using System.Windows.Forms;
using Twaddle.Interface.Twitter;

namespace Twaddle.Interface
{
	/// <summary>
	/// Builds the menu for a subject from the entries of every menu plugin shown at the location.
	/// </summary>
	public interface IMenuItemFactory : IDependency
	{
		ICollection<MenuItem> Items(MenuLocation location, string text);
		ICollection<MenuItem> Items(MenuLocation location, IStatus status);
		ICollection<MenuItem> Items(MenuLocation location, IUser user);
		ICollection<MenuItem> Items(MenuLocation location, IDirectMessage message);
		ICollection<MenuItem> Items(MenuLocation location, IPendingTweet pending);
		ICollection<MenuItem> Items(MenuLocation location, IPendingDirectMessage pending);
	}
}
