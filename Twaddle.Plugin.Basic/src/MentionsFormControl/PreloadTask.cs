/*
 * Loads mentions ahead of display. Perform resolves the database factory and app settings from the
 * resolver held since construction, opens the status repository and asks it for as many mentions
 * as the StatusesToDisplay setting gives. When that setting is absent,
 * Constants.Default.StatusToDisplay is used.
 */
using Twaddle.Common.Repository;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.MentionsFormControl
{
    public class PreloadTask : IPreloadTask
    {
        private IDependencyResolver fResolver;

        public PreloadTask(IDependencyResolver resolver)
        {
            fResolver = resolver;
        }

        #region IPreloadTask Members

        /// <summary>
        /// Services are resolved on each call, not in the constructor.
        /// </summary>
        public object Perform()
        {
            IDatabaseFactory databaseFactory = fResolver.Resolve<IDatabaseFactory>();
            IAppSettings appSettings = fResolver.Resolve<IAppSettings>();
            IStatusRepository repository = RepositoryFactory.StatusRespository(databaseFactory);
            int statusAmount = appSettings.Get<int>("StatusesToDisplay", Constants.Default.StatusToDisplay);

            // The result is returned as object, so the caller has to cast it back to the type
            // Mentions returns.
            return repository.Mentions(statusAmount);
        }

        #endregion
    }
}
