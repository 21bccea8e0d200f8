/*
 * Loads the friends list for a preload by building a user-with-status repository on the resolver's
 * database factory.
 */
using Twaddle.Interface;
using Twaddle.Common.Repository;

namespace Twaddle.Plugin.Basic.FriendsFormControl
{
    public class PreloadTask : IPreloadTask
    {
        private IDependencyResolver fResolver;

        public PreloadTask(IDependencyResolver resolver)
        {
            fResolver = resolver;
        }

        /// <summary>
        /// The database factory is resolved on each call, so no repository is held between runs.
        /// </summary>
        public object Perform()
        {
            IUserWithStatusRepository repository = RepositoryFactory.UserWithStatusRepository(fResolver.Resolve<IDatabaseFactory>());
            return repository.FriendsList();
        }
    }
}
