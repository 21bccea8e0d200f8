/*
 * Loads recent retweets to the user from the local repository before the retweets form is shown,
 * asking for the configured number of statuses, and wraps the list in PreloadData.
 */
using System.Collections.Generic;
using Twaddle.Common.Repository;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.RetweetsFormControl
{
	public class PreloadTask : IPreloadTask
	{
		private IDependencyResolver fResolver;

		#region IPreloadTask Members

		public PreloadTask(IDependencyResolver resolver)
		{
			fResolver = resolver;
		}

		public object Perform()
		{
			IDatabaseFactory factory = fResolver.Resolve<IDatabaseFactory>();
			IStatusRepository statusRepository = RepositoryFactory.StatusRespository(factory);
			// size sets how many retweets are requested from the repository.
			int size = fResolver.Resolve<IAppSettings>().Get(Constants.StatusToDisplay, Constants.Default.StatusToDisplay);

			// Retweets
			return new PreloadData(statusRepository.RecentRetweetsToMe(size));
		}

		#endregion
	}

	/// <summary>
	/// Carries the retweets list exactly as the repository returned it, without copying it.
	/// </summary>
	public class PreloadData
	{
		private List<IStatus> fRetweetsToMe;

		public PreloadData(List<IStatus> retweetsToMe)
		{
			fRetweetsToMe = retweetsToMe;
		}

		public List<IStatus> RetweetsToMe
		{
			get { return fRetweetsToMe; }
		}
	}
}
