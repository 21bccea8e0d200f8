/*
 * Preloads the home timeline. It reads the StatusesToDisplay setting and fetches that many
 * friends-timeline statuses from a status repository built on the resolved database factory.
 */
using Twaddle.Interface;
using Twaddle.Common.Repository;

namespace Twaddle.Plugin.Basic.HomeTimelineFormControl
{
    public class PreloadTask : IPreloadTask
    {
        private IDependencyResolver fResolver;

        public PreloadTask(IDependencyResolver resolver)
        {
            fResolver = resolver;
        }

        public object Perform() 
        {
            IStatusRepository repository = RepositoryFactory.StatusRespository(fResolver.Resolve<IDatabaseFactory>());
            var settings = fResolver.Resolve<IAppSettings>();

            // The second argument is the fallback count used by Get.
            int count = settings.Get<int>("StatusesToDisplay", Constants.Default.StatusToDisplay);
            return repository.FriendsTimeline(count);
        }
    }
}
