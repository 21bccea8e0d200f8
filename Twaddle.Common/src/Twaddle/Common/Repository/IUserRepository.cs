/*
 * Contract for fetching a user by id, and for listing friends and contacts.
 */
using System.Collections.Generic;

using Twaddle.Interface.Twitter;

namespace Twaddle.Common.Repository
{
	public interface IUserRepository
	{
		IUser ById (long id);
		List<IUser> Friends ();
		List<IUser> Contacts ();
	}
}
