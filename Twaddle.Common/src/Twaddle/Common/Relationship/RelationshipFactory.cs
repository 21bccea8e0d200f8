/*
 * Static constructors for the database-backed relationship managers, each returned behind
 * IRelationshipManager for users, statuses or direct messages. Each kind has a pair of overloads:
 * the short one passes false or -1 as the preload setting and otherwise matches the long one. The
 * long one passes the factory and setting straight to the class's constructor. Friend and
 * DirectMessage take a bool switch, while the status and notified-message managers take a preload
 * count.
 */
using Twaddle.Common.Relationship.Database;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Common.Relationship
{
    public static class RelationshipFactory
    {
        public static IRelationshipManager<IUser> FriendManager(IDatabaseFactory factory)
        {
            return FriendManager(factory, false);
        }
        public static IRelationshipManager<IUser> FriendManager(IDatabaseFactory factory, bool preload)
        {
            return new Twaddle.Common.Relationship.Database.Friend(factory, preload);
        }

        public static IRelationshipManager<IStatus> FriendTimeLineStatusManager(IDatabaseFactory factory)
        {
            // For FriendTimeLineStatus, -1 means no preload, so Exists queries the table on each
            // call.
            return FriendTimeLineStatusManager(factory, -1);
        }
        /// <summary>
        /// A positive count loads that many of the highest status ids up front; zero or less
        /// behaves like the short overload.
        /// </summary>
        public static IRelationshipManager<IStatus> FriendTimeLineStatusManager(IDatabaseFactory factory, int preloadCount)
        {
            return new Twaddle.Common.Relationship.Database.FriendTimeLineStatus(factory, preloadCount);
        }

        public static IRelationshipManager<IStatus> CurrentUserTimeLineStatusManager(IDatabaseFactory factory)
        {
            return CurrentUserTimeLineStatusManager(factory, -1);
        }
        public static IRelationshipManager<IStatus > CurrentUserTimeLineStatusManager(IDatabaseFactory factory, int preloadCount)
        {
            return new Twaddle.Common.Relationship.Database.CurrentUserTimeLineStatus(factory, preloadCount);
        }

        public static IRelationshipManager<IStatus> MentionManager(IDatabaseFactory factory)
        {
            // Builds Mentions directly with -1 instead of calling the other overload; the result
            // is the same.
            return new Twaddle.Common.Relationship.Database.Mentions(factory, -1);
        }
        public static IRelationshipManager<IStatus> MentionManager(IDatabaseFactory factory, int preloadCount)
        {
            return new Twaddle.Common.Relationship.Database.Mentions(factory, preloadCount);
        }

        public static IRelationshipManager<IDirectMessage> DirectMessageManager(IDatabaseFactory factory)
        {
            // Passes false directly, matching what DirectMessageManager(factory, false) would
            // build.
            return new Twaddle.Common.Relationship.Database.DirectMessage(factory, false);
        }
        public static IRelationshipManager<IDirectMessage> DirectMessageManager(IDatabaseFactory factory, bool preload)
        {
            return new Twaddle.Common.Relationship.Database.DirectMessage(factory, preload);
        }


        public static IRelationshipManager<IStatus> NotifiedStatusManager(IDatabaseFactory factory)
        {
            return new Twaddle.Common.Relationship.Database.NotifiedStatus(factory, -1);
        }
        public static IRelationshipManager<IStatus> NotifiedStatusManager(IDatabaseFactory factory, int preloadCount)
        {
            return new Twaddle.Common.Relationship.Database.NotifiedStatus(factory, preloadCount);
        }


        public static IRelationshipManager<IStatus> RetweetsToMeManager(IDatabaseFactory factory)
        {
            return new Twaddle.Common.Relationship.Database.RetweetsToMe(factory, -1);
        }
        public static IRelationshipManager<IStatus> RetweetsToMeManager(IDatabaseFactory factory, int preloadCount)
        {
            return new Twaddle.Common.Relationship.Database.RetweetsToMe(factory, preloadCount);
        }

        public static IRelationshipManager<IDirectMessage> NotifiedDirectMessageManager(IDatabaseFactory factory)
        {
            // Unlike the other message manager, this one takes a count rather than a bool.
            return NotifiedDirectMessageManager(factory, -1);
        }
        public static IRelationshipManager<IDirectMessage> NotifiedDirectMessageManager(IDatabaseFactory factory, int preloadCount)
        {
            return new Twaddle.Common.Relationship.Database.NotifiedMessages(factory, preloadCount);
        }
    }
}
