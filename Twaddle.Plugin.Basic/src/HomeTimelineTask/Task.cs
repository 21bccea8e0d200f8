/*
 * Polls the home timeline and stores only the statuses not seen before. It reads the last fetched
 * status id from the app settings, fetches newer statuses with the Command of this namespace, and
 * keeps those the friend timeline relationship manager does not yet know. New statuses are written
 * to the status repository and to the relationship table, then announced through the event sink.
 * The highest id seen becomes the starting point for the next poll.
 */
using System;
using System.Collections.Generic;
using Twaddle.Interface;
using System.Windows.Forms;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Repository;
using Twaddle.Common.Relationship;

namespace Twaddle.Plugin.Basic.HomeTimelineTask
{
    public class Task : ITask
    {
        #region Private Fields
        private const string kLastFetched = "HomeTimeline_LastFetchedItem";

        private IDependencyResolver fResolver;
        private IUserInfo fUserInfo;
        private IAppSettings fAppSettings;
        private IDatabaseFactory fDBFactory;
        private IEventSink fSink;

        #endregion

        #region Constructors

        public Task(IDependencyResolver resolver)
        {
            fResolver = resolver;
            fUserInfo = fResolver.Resolve<IUserInfo>();
            fAppSettings = fResolver.Resolve<IAppSettings>();
            fDBFactory = fResolver.Resolve<IDatabaseFactory>();
            fSink = fResolver.Resolve<IEventSink>();
        }

        #endregion

        #region ITask Members

        public void Perform()
        {
            string oauthToken = fUserInfo.OAuthToken;
            string oauthSecret = fUserInfo.OAuthSecret;
            int statusToRetrieve = fAppSettings.Get<int>("StatusesToDisplay", Constants.Default.StatusToDisplay);

            // Without both an OAuth token and a secret nothing is fetched and the stored id is
            // left unchanged.
            if (!string.IsNullOrEmpty(oauthToken) &&
                !string.IsNullOrEmpty(oauthSecret))
            {
                // Create the subtask
                long since = fAppSettings.Get<long>(kLastFetched, -1);
                Command command = new Command(fResolver, oauthToken, oauthSecret, since, statusToRetrieve);

                IStatus[] result = null;

                if (command.Perform(out result) && result != null)
                {
                    List<IStatus> newStatuses = new List<IStatus>();

                    // The statuses are sorted before they are checked, so new ones are gathered
                    // and stored in the order their comparison defines.
                    Array.Sort(result);
                    // The second argument is twice the display count; with the setting at 20 it is
                    // 40.
                    IRelationshipManager<IStatus> friendTimeLineManager = 
                        RelationshipFactory.FriendTimeLineStatusManager(fDBFactory,
                            statusToRetrieve * 2);
                    foreach(IStatus status in result)
                    {
                        if (!friendTimeLineManager.Exists(status))
                        {
                            newStatuses.Add(status);
                        }

                        // The highest id is kept whether the status is new or not; with a stored
                        // id of 100 and statuses 101 and 105 the next poll starts from 105.
                        since = Math.Max(status.Id, since);
                    }

                    if (newStatuses.Count > 0)
                    {
                        IStatusRepository repository = RepositoryFactory.StatusRespository(fDBFactory);
                        // Statuses go into the repository before their timeline links are created,
                        // and listeners are told only after both writes.
                        repository.UpdateStatusList(newStatuses);

                        friendTimeLineManager.BulkCreate(newStatuses.ToArray());

                        fSink.OnStatusesUpdated(newStatuses);
                    }

                    // Saved after storing, so a failure there fetches the same statuses again.
                    fAppSettings.Set<long>(kLastFetched, since);
                }
            }
        }

        #endregion
    }
}
