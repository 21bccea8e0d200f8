/*
 * Fetches the signed-in user's latest statuses, stores the ones not yet in the user's stored
 * timeline and raises OnStatusesForUserUpdated with them. Nothing happens unless both the OAuth
 * token and the secret are set. The fetch asks for the StatusesToDisplay count and passes the id
 * saved under kLastFetched, or -1 when none is saved.
 */
using System.Collections.Generic;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Relationship;
using Twaddle.Common.Repository;

namespace Twaddle.Plugin.Basic.CurrentUserTimelineTask
{
    public class Task : ITask
    {
        /// <summary>
        /// Settings key for the highest status id seen so far.
        /// </summary>
        private const string kLastFetched = "CurrentUserTimeline_LastFetchedItem";

        private IDependencyResolver fResolver;
        private IUserInfo fUserInfo;
        private IAppSettings fAppSettings;
        private IDatabaseFactory fDBFactory;
        private IEventSink fSink;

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
            string oauthToken = fUserInfo.OAuthToken;
            string oauthSecret = fUserInfo.OAuthSecret;

            int count = fAppSettings.Get<int>("StatusesToDisplay", Constants.Default.StatusToDisplay);
            if (!string.IsNullOrEmpty(oauthToken) && !string.IsNullOrEmpty(oauthSecret))
            {
                long lastFetchedStatusId = fAppSettings.Get<long>(kLastFetched, -1);
                Command command = new Command(fResolver, oauthToken, oauthSecret, fUserInfo.Id, count, lastFetchedStatusId);
                IStatus[] statuses = null;
                if (command.Perform(out statuses) && statuses != null)
                {
                    List<IStatus> newStatuses = new List<IStatus>();
                    // Sorted with the statuses' own comparison, so new statuses are stored and
                    // reported in that order.
                    System.Array.Sort(statuses);
                    IRelationshipManager<IStatus> timelineManager = RelationshipFactory.CurrentUserTimeLineStatusManager(fDBFactory, count * 2);
                    foreach (IStatus status in statuses)
                    {
                        if (!timelineManager.Exists(status))
                        {
                            newStatuses.Add(status);
                        }
                        // The mark counts every returned status, whether stored before or not:
                        // with a saved 11 and ids 10, 12 and 15, it becomes 15.
                        lastFetchedStatusId = System.Math.Max(status.Id, lastFetchedStatusId);
                    }
                    if (newStatuses.Count > 0)
                    {
                        IStatusRepository repository = RepositoryFactory.StatusRespository(fDBFactory);
                        repository.UpdateStatusList(newStatuses);
                        timelineManager.BulkCreate(newStatuses.ToArray());
                        fSink.OnStatusesForUserUpdated(fUserInfo.User, newStatuses);
                    }
                    // The mark is saved once the new statuses are written, so a failure while
                    // storing them leaves it where it was and they are fetched again.
                    fAppSettings.Set<long>(kLastFetched, lastFetchedStatusId);
                }
            }
        }
    }
}
