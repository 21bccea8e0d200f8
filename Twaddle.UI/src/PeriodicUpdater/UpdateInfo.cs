using Twaddle.Interface.Twitter;

namespace Twaddle.UI.PeriodicUpdater
{
	/// <summary>
	/// Carries the caller's handlers and the attempt count through the retries of a user details
	/// fetch.
	/// </summary>
	class UpdateInfo
	{
		private int fPending;
		private int fAttempt;
		private CurrentUserInfo.ReloadInfoSuccessHandler fSuccess;
		private CurrentUserInfo.ReloadInfoFailureHandler fFailure;

		/// <summary>
		/// pending is the number of requests that will signal this info.
		/// </summary>
		public UpdateInfo(int pending, CurrentUserInfo.ReloadInfoSuccessHandler success, CurrentUserInfo.ReloadInfoFailureHandler failure)
		{
			fPending = pending;
			fSuccess = success;
			fFailure = failure;
		}

		public int Attempt
		{
			get { return fAttempt; }
			set { fAttempt = value; }
		}

		/// <summary>
		/// Marks one request as answered.
		/// </summary>
		public void Signal()
		{
			fPending--;
		}

		public void Success(IUser user)
		{
			fSuccess(user);
		}

		public void Failure()
		{
			fFailure();
		}
	}
}
