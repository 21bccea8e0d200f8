using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Twaddle.Interface
{
	/// <summary>
	/// A page of the main form, supplied by a form control plugin.
	/// </summary>
	public interface IFormControl
	{
		IDisposableImage Icon { get; }
		void Activate(bool applicationWide);
		void Deactivate(bool applicationWide);
		ICollection<MenuItem> RightSoftKeyMenuItems();
		string DisplayName { get; }
		UserControl UserControl { get; }

		void RefreshStarted();
		/// <summary>
		/// May return null when the page has nothing to refresh.
		/// </summary>
		ITask RefreshTask();
		void RefreshCompleted();
		bool CanRefresh { get; }

		/// <summary>
		/// May return null; otherwise its result is handed to PreloadCompleted.
		/// </summary>
		IPreloadTask PreloadTask();
		void PreloadStarted();
		void PreloadCompleted(object result);
		void PreloadFailed(Exception ex);
	}
}
