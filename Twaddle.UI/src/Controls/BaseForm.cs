/*
 * Show and ShowDialog hand the base implementation to DialogManager; IsDisposed only reports that
 * this class's Close was called.
 */
using System.Windows.Forms;

using Twaddle.Interface;

using OpenNETCF.Drawing;

namespace Twaddle.UI.Controls
{
	public class BaseForm : System.Windows.Forms.Form
	{
		// Private fields
		private bool fDisposed = false;

		// Public properties

		public bool IsDisposed
		{
			get { return fDisposed; }
		}

		public DialogResult Result
		{
			get { return fResult; }
			set { fResult = value; }
		}

		#region Methods

		public new void Close()
		{
			// The flag is set before closing, so Settings.ResizeContainer sees it and skips
			// resizing a closed form.
			fDisposed = true;

			base.Close();
		}

		public new void Show()
		{
			DialogManager.Show(this,
				new AnonymousDelegate((() =>
				{
					base.Show();
				})));
		}

		public new DialogResult ShowDialog()
		{
			return DialogManager.ShowDialog(this, base.ShowDialog);
		}

		#endregion

		// Private fields

		private DialogResult fResult = DialogResult.OK;
	}
}
