/*
 * Contract for storing and reading direct messages. It offers lookup by id, newest-first lists of
 * messages a user received or sent (optionally filtered by a predicate), bulk saving, and deletion
 * by id.
 */
using System;
using System.Collections.Generic;

using Twaddle.Interface.Twitter;

namespace Twaddle.Common.Repository
{
	/// <summary>
	/// Repository access for Direct messages
	/// </summary>
	public interface IDirectMessageRepository
	{
		IDirectMessage ById (long id);

		List<IDirectMessage> RecentReceivedMessages (long receivedByUserId, int count);
		List<IDirectMessage> RecentReceivedMessages (long receivedByUserId, int count, Predicate<IDirectMessage> match);

		List<IDirectMessage> RecentSentMessages (long sentByUserId, int count);
		List<IDirectMessage> RecentSentMessages (long sentByUserId, int count, Predicate<IDirectMessage> match);

		void UpdateDirectMessages (List<IDirectMessage> messages);

		void DeleteMessage (long id);
	}
}
