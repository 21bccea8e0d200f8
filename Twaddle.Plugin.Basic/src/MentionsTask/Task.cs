/*
 * Fetches mentions of the signed-in user and stores the ones not seen before. Perform does nothing
 * unless both the OAuth token and secret are non-empty. Otherwise it runs Command with the newest
 * mention id recorded so far and the display count. The returned statuses are sorted and checked
 * against the mention relationship store. New ones are added to that store, then written to the
 * status repository, then announced through the event sink, and the highest id seen is written
 * back to app settings.
 */
using System.Collections.Generic;
using Twaddle.Common.Relationship;
using Twaddle.Common.Repository;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.MentionsTask
{
    
    public class Task : ITask
    {
        /// <summary>
        /// Settings key under which the highest mention id fetched so far is kept between runs.
        /// </summary>
        private const string kLastFetched = "Mentions_LastFetchedItem";

        private IDependencyResolver fResolver;
        private IUserInfo fUserInfo;
        private IAppSettings fAppSettings;
        private IDatabaseFactory fDBFactory;
        private IEventSink fSink;

        /// <summary>
        /// All services are resolved once here and reused by every Perform call.
        /// </summary>
        public Task(IDependencyResolver resolver)
        {
            fResolver = resolver;
            fUserInfo = fResolver.Resolve<IUserInfo>();
            fAppSettings = fResolver.Resolve<IAppSettings>();
            fDBFactory = fResolver.Resolve<IDatabaseFactory>();
            fSink = fResolver.Resolve<IEventSink>();
        }

        #region ITask Members

        public void Perform()
        {
            string token = fUserInfo.OAuthToken;
            string secret = fUserInfo.OAuthSecret;
            int statusCount = fAppSettings.Get<int>("StatusesToDisplay", Constants.Default.StatusToDisplay);

            // Without both OAuth values no request is made and the stored id is left unchanged.
            if (!string.IsNullOrEmpty(token) && !string.IsNullOrEmpty(secret))
            {
                // -1 is the value used when no mention has been fetched yet.
                long lastFetched = fAppSettings.Get<long>(kLastFetched, -1);
                Command command = new Command(fResolver, token, secret, lastFetched, statusCount);
                IStatus[] statuses = null;
                // Statuses are only processed when the command reports success and gives back an
                // array; a false result or a null array leaves the store and the saved id
                // untouched.
                if (command.Perform(out statuses) && statuses != null)
                {
                    List<IStatus> newStatuses = new List<IStatus>();
                    // Array.Sort orders by the IStatus comparison, so newStatuses are stored and
                    // announced in that order.
                    System.Array.Sort(statuses);
                    // The relationship manager is sized at twice the display count, for example 40
                    // when StatusesToDisplay is 20.
                    IRelationshipManager<IStatus> mentionManager = RelationshipFactory.MentionManager(fDBFactory, statusCount * 2);
                    foreach(IStatus status in statuses)
                    {
                        if (!mentionManager.Exists(status))
                        {
                            newStatuses.Add(status);
                        }
                        // The running maximum covers every returned status, including ones already
                        // stored. Example: saved id 100 and returned ids 105 and 110 give 110.
                        lastFetched = System.Math.Max(status.Id, lastFetched);
                    }
                    // When every status was already known, nothing is stored or announced, but the
                    // maximum id is still saved below.
                    if (newStatuses.Count > 0)
                    {
                        // add to the mention list
                        mentionManager.BulkCreate(newStatuses.ToArray());

                        // update the status repository
                        IStatusRepository repository = RepositoryFactory.StatusRespository(fDBFactory);
                        repository.UpdateStatusList(newStatuses);

                        // post an event            
                        fSink.OnMentionsRetrieved(newStatuses);
                    }

                    // Saved after everything is stored, so a failure above causes the same
                    // mentions to be fetched again.
                    fAppSettings.Set<long>(kLastFetched, lastFetched);
                }
            }
        }
        #endregion

    }
}
