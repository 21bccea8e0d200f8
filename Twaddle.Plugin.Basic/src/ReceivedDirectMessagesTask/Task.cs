/*
 * Fetches received direct messages past the last stored id, stores only the new ones, announces
 * them and advances the stored id. Perform does nothing unless both the OAuth token and secret are
 * present. The stored id (-1 if unset) and the StatusesToDisplay count go to Command. On success
 * the messages are sorted, checked against the relationship manager, and new ones are saved to the
 * repository and passed to the event sink.
 */
using System;
using System.Collections.Generic;
using Twaddle.Common.Relationship;
using Twaddle.Common.Repository;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.ReceivedDirectMessagesTask
{
  public class Task : ITask
  {
    /// <summary>
    /// Settings key holding the highest message id seen so far.
    /// </summary>
    private const string kLastFetched = "ReceivedDMs_LastFetchedItem";

    private IDependencyResolver fResolver;
    private IUserInfo           fUserInfo;
    private IAppSettings        fAppSettings;
    private IDatabaseFactory    fDBFactory;
    private IEventSink          fSink;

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
      string accessToken = fUserInfo.OAuthToken;
      string accessSecret = fUserInfo.OAuthSecret;
      int retrieveItems = fAppSettings.Get<int>("StatusesToDisplay", Constants.Default.StatusToDisplay);
      if (String.IsNullOrEmpty(accessToken) == false && String.IsNullOrEmpty(accessSecret) == false)
      {
        // -1 stands for no message fetched yet.
        long lastFetchedItemId = fAppSettings.Get<long>(kLastFetched, -1);
        Command command = new Command(fResolver, accessToken, accessSecret, lastFetchedItemId, retrieveItems);
        IDirectMessage[] unprocessedItems = null;
        // On failure or a null array the stored id is left unchanged, so the next run asks from
        // the same point.
        if (command.Perform(out unprocessedItems) == true &&
            unprocessedItems != null)
        {
          // Array.Sort relies on the messages' own comparison, so newItems keeps that order.
          Array.Sort(unprocessedItems);
          List<IDirectMessage> newItems = new List<IDirectMessage>();
          IRelationshipManager<IDirectMessage> messageManager = RelationshipFactory.DirectMessageManager(fDBFactory, true);
          foreach (IDirectMessage message in unprocessedItems)
          {
            if (messageManager.Exists(message) == false)
            {
              newItems.Add(message);
            }
            // The maximum covers every returned message, including ones already stored; with
            // stored id 100 and messages 103 and 105, it becomes 105.
            lastFetchedItemId = Math.Max(message.Id, lastFetchedItemId);
          }
          if (newItems.Count > 0)
          {
            IDirectMessageRepository repository = RepositoryFactory.DirectMessageRepository(fDBFactory);
            repository.UpdateDirectMessages(newItems);

            fSink.OnReceivedDirectMessagesRetrieved(newItems);
          }
          // Saved even when no message is new, and only after the new ones are stored.
          fAppSettings.Set(kLastFetched, lastFetchedItemId);
        }
      }
    }
  }
}
