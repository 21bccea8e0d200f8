using System;
using System.Windows.Forms;

namespace Twaddle.UI
{
	static class Program
	{
		/// <summary>
		/// The form's constructor runs the splash and the whole start. A start the splash did not
		/// finish leaves the form with an Abort result, and then the program ends here.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.AddMessageFilter(Utilities.MouseUpDownFilter.Instance);

			TwaddleForm form = new TwaddleForm();
			if (form.DialogResult != DialogResult.Abort)
				Application.Run(form);
		}
	}
}
