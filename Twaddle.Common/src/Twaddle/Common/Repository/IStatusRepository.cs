/*
 * Contract for reading and saving statuses: by id, recent updates, the friends timeline, a user's
 * updates, mentions, replies to a status and retweets. Most reads have an overload that takes a
 * predicate to filter results, and a whole status list can be saved at once.
 */
using System;
using System.Collections.Generic;

using Twaddle.Interface.Twitter;

namespace Twaddle.Common.Repository
{
	public interface IStatusRepository
	{
		IStatus ById (long id);
		IStatus ById (long id, bool fetchUser);
		List<IStatus> RecentUpdates (int count);
		List<IStatus> RecentUpdates (int count, bool fetchUser, Predicate<IStatus> match);
		List<IStatus> FriendsTimeline (int count);
		List<IStatus> FriendsTimeline (int count, Predicate<IStatus> match);
		List<IStatus> RecentUpdatesForUser (long userId, int count);
		List<IStatus> RecentUpdatesForUser (long userId, int count, Predicate<IStatus> match);
		void UpdateStatusList (List<IStatus> statuses);
		List<IStatus> Mentions (int count);
		List<IStatus> Mentions (int count, Predicate<IStatus> match);
		List<IStatus> InReplyTo (IStatus status);
		List<IStatus> InReplyTo (IStatus status, Predicate<IStatus> match);
		List<IStatus> RecentRetweetsToMe (int count);
	}
}
