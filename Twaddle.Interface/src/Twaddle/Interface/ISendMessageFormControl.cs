using System.Collections.Generic;
using System.Windows.Forms;
using Twaddle.Interface.Twitter;

namespace Twaddle.Interface
{
	/// <summary>
	/// A page of the direct message form; the direct message twin of IPostFormControl.
	/// </summary>
	public interface ISendMessageFormControl
	{
		Control DirectMessageFormControl { get; }
		string DisplayName { get; }
		ICollection<MenuItem> RightSoftKeyMenuItems();
		IDisposableImage Icon { get; }

		void Init(IUser user, IStatus replyStatus, IDirectMessage replyMessage);
		void Init(IPendingDirectMessage pending);
		void Activated();
		void Deactivated();
		void Submitted(IPendingDirectMessage pending);
	}
}
