using System.Collections.Generic;
using System.Windows.Forms;
using Twaddle.Interface.Twitter;

namespace Twaddle.Interface
{
	/// <summary>
	/// A page of the post form, supplied by a post form control plugin.
	/// </summary>
	public interface IPostFormControl
	{
		Control PostFormControl { get; }
		string DisplayName { get; }
		ICollection<MenuItem> RightSoftKeyMenuItems();
		IDisposableImage Icon { get; }

		void Init(IStatus replyStatus, string initialContent);
		void Init(IPendingTweet pending);
		void Activated();
		void Deactivated();
		void Submitted(IPendingTweet pending);
	}
}
