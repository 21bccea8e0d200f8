using System.Collections.Generic;

namespace Twaddle.Common.Repository
{
	/// <summary>
	/// For accessing information about peoples friends
	/// </summary>
	public interface IFriendsListRepository
	{
		/// <summary>
		/// Returns the friends as strings.
		/// </summary>
		List<string> Friends ();
	}
}
