using Twaddle.Interface.Twitter;

namespace Twaddle.Interface
{
	/// <summary>
	/// Opens the post form, empty, as a reply, or to edit a pending tweet.
	/// </summary>
	public interface IPostForm : IDependency
	{
		void Show();
		void Show(IStatus status);
		void Show(IStatus status, string text);
		void Show(IPendingTweet pending);
	}

	/// <summary>
	/// Opens the direct message form for a user, or to edit a pending message.
	/// </summary>
	public interface ISendMessageForm : IDependency
	{
		void Show(IUser user, IDirectMessage message);
		void Show(IUser user, IStatus status);
		void Show(IPendingDirectMessage pending);
	}

	public interface IConversationForm : IDependency
	{
		void Show(IStatus status);
	}
}
