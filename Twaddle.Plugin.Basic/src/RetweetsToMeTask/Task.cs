using System;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Relationship;
using Twaddle.Common.Repository;
using System.Collections.Generic;

namespace Twaddle.Plugin.Basic.RetweetsToMeTask
{
    /// <summary>
    /// Fetches reposts of the user's posts newer than the stored id, stores only the ones not
    /// already recorded, and raises an event for them. Nothing runs until both OAuth values are
    /// present.
    /// </summary>
    public class Task : ITask
    {
        public Task(IDependencyResolver resolver)
        {
            fResolver   = resolver;
            fUserInfo   = fResolver.Resolve<IUserInfo>();
            fAppSettings= fResolver.Resolve<IAppSettings>();
            fDBFactory  = fResolver.Resolve<IDatabaseFactory>();
            fSink       = fResolver.Resolve<IEventSink>();
        }

        public void Perform()
        {
            //
            // load up our last fetch time
            //
            string token = fUserInfo.OAuthToken;
            string secret= fUserInfo.OAuthSecret;
            // This setting (default 20) is both the fetch size given to Command and, doubled, the
            // size given to the relationship manager.
            int count    = fAppSettings.Get<int>( "StatusesToDisplay", Constants.Default.StatusToDisplay );
            if( string.IsNullOrEmpty( token ) == false &&
                string.IsNullOrEmpty( secret ) == false )
            {
                // -1 when no fetch has been stored yet.
                long lastFetched = fAppSettings.Get<long>( kLastFetched, -1 );

                //
                // get posts after this post
                //
                Command command = new Command( fResolver, token, secret, lastFetched, count );
                IStatus[] items;
                if( command.Perform( out items ) && items != null )
                {
                    // Sorted first so newItems are stored and reported in the IStatus ordering.
                    Array.Sort( items );

                    //
                    // then filter them down to non-duplicate items (twitter sends duplicates at times)
                    // and figgure out what the largest id value is of what comes back
                    //
                    List<IStatus> newItems = new List<IStatus>();
                    // With the default of 20 the manager is created with 40.
                    IRelationshipManager<IStatus> manager = RelationshipFactory.RetweetsToMeManager( fDBFactory, count*2 );
                    foreach( IStatus item in items )
                    {
                        // Items without a User are dropped and do not advance lastFetched either.
                        if( item.User != null )
                        {
                            //
                            // twitter's boundary conditions are not so good, so make sure this isn't one
                            // of the boundary items.
                            //
                            if( manager.Exists( item ) == false )
                            {
                                newItems.Add( item );
                            }

                            //
                            // always update, it doesn't hurt
                            //
                            lastFetched = Math.Max( item.Id, lastFetched );
                        }
                    }

                    //
                    // then save them to the db
                    //
                    if( newItems.Count > 0 )
                    {
                        // Statuses are written before their relationships are created, and
                        // listeners are told only after both.
                        IStatusRepository repository = RepositoryFactory.StatusRespository( fDBFactory );
                        repository.UpdateStatusList( newItems );
                        manager.BulkCreate( newItems.ToArray() );
                        fSink.OnRetweetsToMeRetrieved( newItems );
                    }

                    //
                    // save the last fetched value since async jobs could cause this to change,
                    // once the new items are stored
                    //
                    fAppSettings.Set<long>( kLastFetched, lastFetched );
                }
            }
        }
        /// <summary>
        /// Settings key holding the highest repost id seen so far.
        /// </summary>
        private const string kLastFetched = "RetweetsToMe_LastFetchedItem";

        private IDependencyResolver     fResolver;
        private IUserInfo               fUserInfo;
        private IAppSettings            fAppSettings;
        private IDatabaseFactory        fDBFactory;
        private IEventSink              fSink;
    }
}
