/*
 * Fetches the user's friends, each with a status, and stores them. The constructor resolves user
 * info, settings, the database factory and the event sink once. Perform then uses the stored OAuth
 * token and secret to run a Command, refreshes the cached user list, records a friend relationship
 * for each result, and raises an event with the list.
 */
using System.Collections.Generic;
using Twaddle.Common.Relationship;
using Twaddle.Common.Repository;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.FriendsTask
{
	public class Task : ITask
	{
		private IDependencyResolver fResolver;
		private IUserInfo fUserInfo = null;
		private IAppSettings fAppSettings = null;
		private IDatabaseFactory fDBFactory = null;
		private IEventSink fSink = null;

		public Task(IDependencyResolver resolver)
		{
			fResolver = resolver;

			fUserInfo = fResolver.Resolve<IUserInfo>();
			fAppSettings = fResolver.Resolve<IAppSettings>();
			fDBFactory = fResolver.Resolve<IDatabaseFactory>();
			fSink = fResolver.Resolve<IEventSink>();
		}

		public void Perform()
		{
			string token = fUserInfo.OAuthToken;
			string secret = fUserInfo.OAuthSecret;
			int count = fAppSettings.Get(Constants.StatusToDisplay, Constants.Default.StatusToDisplay);

			// Without both an OAuth token and a secret the task does nothing, so no request is
			// made for a user who has not signed in.
			if (!string.IsNullOrEmpty(token) && !string.IsNullOrEmpty(secret))
			{
				var command = new Command(fResolver, token, secret);
				IUserWithStatus[] result = null;


				if (command.Perform(out result))
				{
					// A null result skips every write. An empty array still updates the repository
					// and the relationships, but it raises no event.
					if (result != null)
					{
						List<IUserWithStatus> friends = new List<IUserWithStatus>(result);

						//Update Cache files
						IUserWithStatusRepository userRepository = RepositoryFactory.UserWithStatusRepository(fDBFactory);
						userRepository.UpdateUserList(friends);

						//Create Relationship with Myself
						var friendManager = RelationshipFactory.FriendManager(fDBFactory, false);
						friendManager.BulkCreate(result);

						if (friends.Count > 0)
						{
							fSink.OnFriendsListRetrieved(friends);
						}
					}
				}
			}
		}
	}
}
