using System;
using System.Windows.Forms;

using Twaddle.Interface;

namespace Twaddle.UI.Controls
{
	/// <summary>
	/// Every BaseForm is shown through here, so modal forms are always run on the thread of the
	/// form in front and that form is brought back once they close.
	/// </summary>
	public static class DialogManager
	{
		public static void Show(Form form, AnonymousDelegate show)
		{
			show();
		}

		/// <summary>
		/// A dialog asked for from a worker thread (a command callback, for example) is shown on
		/// the thread of the active form, which waits for it. When the dialog closes, the form
		/// that was active before is activated again.
		/// </summary>
		public static DialogResult ShowDialog(Form form, Func<DialogResult> show)
		{
			// With no window manager (Mono under Xvfb) no form is active: the first open form stands in.
			Form owner = Form.ActiveForm ?? (Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null);

			if (owner != null && owner.InvokeRequired)
			{
				return (DialogResult)owner.Invoke(new Func<DialogResult>(() => ShowDialog(form, show)));
			}

			DialogResult result = show();

			if (owner != null && owner != form && !owner.IsDisposed)
			{
				owner.Activate();
			}

			return result;
		}
	}
}
