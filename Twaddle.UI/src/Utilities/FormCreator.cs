/*
 * Every Show method hands Open a lambda that builds its form, and Post and Message attach the
 * handler resolved for that form type before returning it. Construction is deferred into the
 * lambda, so it happens on the UI thread inside Execute rather than on the calling thread.
 */
using System;

using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.UI.Controls;

namespace Twaddle.UI.Utilities
{
	/// <summary>
	/// Opens the conversation, post and direct message forms for plugins. Each form is built and
	/// shown modally on the UI thread, whichever thread asks, and disposed once closed.
	/// </summary>
	public class FormCreator : IConversationForm, IPostForm, ISendMessageForm
	{
		private IDependencyResolver fResolver;

		public FormCreator(IDependencyResolver resolver)
		{
			fResolver = resolver;
		}

		#region IConversationForm Members

		void IConversationForm.Show(IStatus status)
		{
			// The control host is resolved inside the lambda, so it is resolved on the UI thread
			// when the form is built.
			Open(() => new ConversationForm(fResolver, fResolver.Resolve<ITwaddleFormControlHost>(), status));
		}

		#endregion

		#region IPostForm Members

		void IPostForm.Show()
		{
			Open(() => Post(new PostForm(fResolver)));
		}

		void IPostForm.Show(IStatus status)
		{
			Open(() => Post(new PostForm(fResolver, status, null)));
		}

		void IPostForm.Show(IStatus status, string text)
		{
			Open(() => Post(new PostForm(fResolver, status, text)));
		}

		void IPostForm.Show(IPendingTweet pending)
		{
			Open(() => Post(new PostForm(fResolver, pending)));
		}

		#endregion

		#region ISendMessageForm Members

		void ISendMessageForm.Show(IUser user, IDirectMessage message)
		{
			Open(() => Message(new SendDirectMessageForm(fResolver, user, message)));
		}

		void ISendMessageForm.Show(IUser user, IStatus status)
		{
			Open(() => Message(new SendDirectMessageForm(fResolver, user, status)));
		}

		void ISendMessageForm.Show(IPendingDirectMessage pending)
		{
			Open(() => Message(new SendDirectMessageForm(fResolver, pending)));
		}

		#endregion

		private BaseForm Post(PostForm form)
		{
			// The handler is assigned before the form is shown, so it is in place for the dialog's
			// whole life.
			form.Handler = fResolver.Resolve<IPostFormHandler>();
			return form;
		}

		private BaseForm Message(SendDirectMessageForm form)
		{
			form.Handler = fResolver.Resolve<ISendDirectMessageFormHandler>();
			return form;
		}

		private void Open(Func<BaseForm> create)
		{
			// The using block disposes the form once ShowDialog returns, or if it throws.
			fResolver.Resolve<IUIThread>().Execute(new AnonymousDelegate(() =>
			{
				using (BaseForm form = create())
				{
					form.ShowDialog();
				}
			}));
		}
	}
}
