/*
 * Builds user objects from data-reader rows whose column names may carry a prefix. It also holds
 * two factories that fetch users by id from database repositories. Each factory resolves a
 * database factory once, at construction, and creates its repository from it.
 */
using System;
using System.Data;

using Twaddle.Common.Extensions;
using Twaddle.Common.Repository;
using Twaddle.Common.Twitter.Types;
using Twaddle.Common.Twitter;

using Twaddle.Interface;
using Twaddle.Interface.Twitter;


namespace Twaddle.Common.Utilities
{
    public static class User
    {
        public static IUser FromReader(IDataReader reader)
        {
            // An empty prefix reads the plain column names.
            return FromReader(reader, string.Empty);
        }

        public static IUser FromReader(IDataReader reader, string prefix)
        {
            // A null reader yields null rather than an exception, so callers must check the
            // result.
            Twitter.Types.User user = null;

            if (reader != null)
            {
                // Each property is read by passing the prefix and column name to DataReader.Value;
                // only Location supplies a fallback, an empty string.
                user = new Twitter.Types.User()
                {
                    id = DataReader.Value<long>(reader, prefix, "Id"),
                    name = DataReader.Value<string>(reader, prefix, "Name"),
                    screen_name = DataReader.Value<string>(reader, prefix, "ScreenName"),
                    location = DataReader.Value<string>(reader, prefix, "Location", string.Empty),
                    description = DataReader.Value<string>(reader, prefix, "Description"),
                    profile_image_url = DataReader.Value<string>(reader, prefix, "ProfileImageURL"),
                    url = DataReader.Value<string>(reader, prefix, "URL"),
                    @protected = DataReader.Value<bool>(reader, prefix, "Protected"),
                    followers_count = DataReader.Value<int>(reader, prefix, "Followers"),
                    friends_count = DataReader.Value<int>(reader, prefix, "Friends"),
                    CreatedAt = DataReader.Value<DateTime>(reader, prefix, "CreatedAt"),
                    favourites_count = DataReader.Value<int>(reader, prefix, "Favourites"),
                    UTCOffset = DataReader.Value<int>(reader, prefix, "UTCOffset"),
                    time_zone = DataReader.Value<string>(reader, prefix, "Timezone"),
                    StatusCount = DataReader.Value<int>(reader, prefix, "Statuses"),
                    Notifications = DataReader.Value<bool>(reader, prefix, "Notifications"),
                    Following = DataReader.Value<bool>(reader, prefix, "Following")
                };
            }

            return user;
        }
        /// <summary>
        /// Creates IUserWithStatus where possible from database external to cache.
        /// </summary>
        public class WithStatusMissFactory
        {
            private IUserWithStatusRepository fRepository;

            public WithStatusMissFactory(IDependencyResolver resolver)
            {
                // The repository is created once per factory and reused by every Fetch.
                fRepository = RepositoryFactory.UserWithStatusRepository(resolver.Resolve<IDatabaseFactory>());
            }

            public IUserWithStatus Fetch(long key)
            {
                // Returns whatever the repository's ById lookup yields for the key.
                return fRepository.ById(key);
            }
        }

        /// <summary>
        /// Creates IUser where possible from database external 
        /// to cache.
        /// </summary>
        public class MissFactory
        {
            private IUserRepository fRepository;

            public MissFactory(IDependencyResolver resolver)
            {
                // Resolves the database factory at construction, so the resolver must already have
                // it registered.
                fRepository = RepositoryFactory.UserRepository(resolver.Resolve<IDatabaseFactory>());
            }

            public IUser Fetch(long key)
            {
                // Delegates to the repository's ById lookup and returns its result unchanged.
                return fRepository.ById(key);
            }
        }

    }
}
