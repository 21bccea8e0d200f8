/*
 * Polls for Direct Messages and stores those not yet known. It starts from the last fetched id in
 * the app settings and runs the Command of this namespace with the display count as the limit.
 * Messages the relationship manager does not know are saved to the repository and reported to the
 * event sink as sent messages. The highest id seen is then saved for the next poll.
 */
using System;
using System.Collections.Generic;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Repository;
using Twaddle.Common.Relationship;

namespace Twaddle.Plugin.Basic.SentDirectMessagesTask
{
    public class Task : ITask
    {
        #region Private Fields
        private const string kLastFetched = "SentDMs_LastFetchedItem";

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

            // Nothing is fetched, and the stored id is left as it was, unless both a token and a
            // secret are present.
            if (!string.IsNullOrEmpty(oauthToken) &&
                !string.IsNullOrEmpty(oauthSecret))
            {
                // Create the subtask
                long since = fAppSettings.Get<long>(kLastFetched, -1);
                Command command = new Command(fResolver, oauthToken, oauthSecret, since, statusToRetrieve);

                IDirectMessage[] result = null;

                if (command.Perform(out result) && result != null)
                {
                    List<IDirectMessage> newDMs = new List<IDirectMessage>();

                    // The messages are sorted first, so new ones are gathered and stored in the
                    // order their comparison defines.
                    Array.Sort(result);
                    IRelationshipManager<IDirectMessage> dmManager = 
                        RelationshipFactory.DirectMessageManager(fDBFactory, true);
                    foreach(IDirectMessage dm in result)
                    {
                        if (!dmManager.Exists(dm))
                        {
                            newDMs.Add(dm);
                        }

                        // Every message moves the mark, new or not; a stored 300 with messages 301
                        // and 310 leaves 310.
                        since = Math.Max(dm.Id, since);
                    }

                    if (newDMs.Count > 0)
                    {
                        IDirectMessageRepository repository = RepositoryFactory.DirectMessageRepository(fDBFactory);
                        // Unlike the home timeline task, no relationship rows are created here;
                        // only the repository is updated before listeners are told.
                        repository.UpdateDirectMessages(newDMs);

                        fSink.OnSentDirectMessagesRetrieved(newDMs);
                    }

                    // Saved even when nothing was new, so messages already known are not asked for
                    // again, and only after the new ones are stored.
                    fAppSettings.Set<long>(kLastFetched, since);
                }
            }
        }

        #endregion
    }
}
