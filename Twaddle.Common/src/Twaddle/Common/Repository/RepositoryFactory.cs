/*
 * Each method builds a new Database-namespace object for one repository interface and passes the
 * caller's database factory straight to its constructor; nothing is cached, so repeated calls
 * return separate instances.
 */
namespace Twaddle.Common.Repository
{
    using Twaddle.Interface;

    /// <summary>
    /// Central place that picks the database-backed implementation for each repository interface.
    /// </summary>
    public static class RepositoryFactory
    {
        public static IUserRepository UserRepository(IDatabaseFactory dbFactory)
        {
            return new Database.User(dbFactory);
        }

        public static IStatusRepository StatusRespository(IDatabaseFactory dbFactory)
        {
            return new Database.Status(dbFactory);
        }

        public static IUserWithStatusRepository UserWithStatusRepository(IDatabaseFactory dbFactory)
        {
            return new Database.UserWithStatus(dbFactory);
        }

        public static IDirectMessageRepository DirectMessageRepository(IDatabaseFactory dbFactory)
        {
            return new Database.DirectMessage(dbFactory);
        }

        /// <summary>
        /// The avatar repository reads the AvatarCacheURL table and bulk-inserts rows into it,
        /// taking the factory's lock around each database access.
        /// </summary>
        public static IAvatarURLRepository AvatarURLRepository(IDatabaseFactory dbFactory)
        {
            return new Database.AvatarURL(dbFactory);
        }

        public static IFriendsListRepository FriendsListRepository(IDatabaseFactory dbFactory)
        {
            return new Database.FriendsList(dbFactory);
        }
    }
}
