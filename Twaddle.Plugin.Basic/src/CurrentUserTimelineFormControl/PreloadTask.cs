/*
 * Loads the current user's recent timeline statuses before display. The count comes from the
 * StatusesToDisplay setting. The relationship manager is built with twice that, so a setting of 20
 * gives 40, and its Exists test is the predicate passed to RecentUpdatesForUser.
 */
using System.Collections.Generic;
using Twaddle.Interface;
using Twaddle.Common.Repository;
using Twaddle.Common.Relationship;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.CurrentUserTimelineFormControl
{
	public class PreloadTask : IPreloadTask
	{
		private IDependencyResolver fResolver;

		public PreloadTask(IDependencyResolver resolver)
		{
			fResolver = resolver;
		}

		#region IPreloadTask Members

		public object Perform()
		{
			IDatabaseFactory factory = fResolver.Resolve<IDatabaseFactory>();
			IStatusRepository repo = RepositoryFactory.StatusRespository(factory);
			int statusesToDisplay = fResolver.Resolve<IAppSettings>().Get<int>("StatusesToDisplay", Constants.Default.StatusToDisplay);
			IRelationshipManager<IStatus> timelineManager = RelationshipFactory.CurrentUserTimeLineStatusManager(factory, statusesToDisplay * 2);
			return repo.RecentUpdatesForUser(fResolver.Resolve<IUserInfo>().Id, statusesToDisplay, delegate(IStatus target) { return timelineManager.Exists(target); });
		} 

		#endregion
	}
}
