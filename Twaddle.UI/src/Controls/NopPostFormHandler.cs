/*
 * Post form handler whose cancel and submit callbacks do nothing.
 */
using Twaddle.Interface;

namespace Twaddle.UI.Controls
{
	public class NopPostFormHandler : IPostFormHandler
	{
		public void Cancelled(BaseForm form)
		{ }

		public void Submitted(BaseForm form, IPendingTweet pending)
		{ }
	}
}
