using Twaddle.Interface.Twitter;

namespace Twaddle.Interface
{
	/// <summary>
	/// The signed in user and the OAuth credentials of the account.
	/// </summary>
	public interface IUserInfo : IDependency
	{
		string OAuthToken { get; }
		string OAuthSecret { get; }
		long Id { get; }
		string ScreenName { get; }
		IUser User { get; }
	}
}
