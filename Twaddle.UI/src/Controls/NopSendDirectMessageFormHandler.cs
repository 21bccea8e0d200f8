using Twaddle.Interface;

namespace Twaddle.UI.Controls
{
	/// <summary>
	/// Ignores both cancel and submit, for a message form that has not been given a handler.
	/// </summary>
	public class NopSendDirectMessageFormHandler : ISendDirectMessageFormHandler
	{
		public void Cancelled(BaseForm form)
		{ }

		public void Submitted(BaseForm form, IPendingDirectMessage pending)
		{ }
	}
}
