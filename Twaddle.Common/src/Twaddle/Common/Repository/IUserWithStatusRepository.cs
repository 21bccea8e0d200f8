/*
 * Fetches users with their status, by id or as a friends list, and saves a list of them.
 */
using System.Collections.Generic;

using Twaddle.Interface.Twitter;

namespace Twaddle.Common.Repository
{
	public interface IUserWithStatusRepository
	{
		IUserWithStatus ById (long id);
		List<IUserWithStatus> FriendsList ();
		void UpdateUserList (List<IUserWithStatus> users);
	}
}
