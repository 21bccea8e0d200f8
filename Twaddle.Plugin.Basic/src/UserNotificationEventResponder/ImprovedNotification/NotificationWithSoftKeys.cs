using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;

namespace Twaddle.Plugin.Basic.UserNotificationEventResponder.ImprovedNotification
{
	/// <summary>
	/// A shell notification bubble with two soft keys, spinners and HTML links. Every instance
	/// reports back to one hidden window; a soft key comes back as a command whose high byte is
	/// the notification id and whose low byte is the key, 0 being left.
	/// </summary>
	public class NotificationWithSoftKeys : IDisposable
	{
		private static Guid fClsid = new Guid("de2d0f80-eeef-40e9-923e-6ee548567fb6");
		private static Dictionary<int, NotificationWithSoftKeys> fNotifications = new Dictionary<int, NotificationWithSoftKeys>();
		private static NotificationMessageWindow fWindow;
		private static int fLastId;

		private int fId;
		private string fCaption;
		private string fText;
		private Icon fIcon;
		private int fInitialDuration;
		private bool fVisible;
		private bool fSilent;
		private bool fSpinners;
		private NotificationSoftKey fLeftSoftKey;
		private NotificationSoftKey fRightSoftKey;

		public event EventHandler LeftSoftKeyClick;
		public event EventHandler RightSoftKeyClick;
		public event SpinnerClickEventHandler SpinnerClick;
		public event ResponseSubmittedEventHandler ResponseSubmitted;
		public event BalloonChangedEventHandler BalloonChanged;

		public NotificationWithSoftKeys()
		{
			if (fWindow == null)
			{
				fWindow = new NotificationMessageWindow(fNotifications);
			}
			fId = ++fLastId;
			fNotifications[fId] = this;
		}

		public string Caption
		{
			get { return fCaption; }
			set
			{
				fCaption = value;
				Update(SHNUM.TITLE);
			}
		}

		/// <summary>
		/// HTML; a link's href comes back as the Response of ResponseSubmitted.
		/// </summary>
		public string Text
		{
			get { return fText; }
			set
			{
				fText = value;
				Update(SHNUM.HTML);
			}
		}

		public Icon Icon
		{
			get { return fIcon; }
			set
			{
				fIcon = value;
				Update(SHNUM.ICON);
			}
		}

		/// <summary>
		/// In milliseconds; the shell counts whole seconds.
		/// </summary>
		public int InitialDuration
		{
			get { return fInitialDuration; }
			set
			{
				fInitialDuration = value;
				Update(SHNUM.DURATION);
			}
		}

		public bool Silent
		{
			get { return fSilent; }
			set
			{
				fSilent = value;
				Update(SHNUM.FLAGS);
			}
		}

		public bool Spinners
		{
			get { return fSpinners; }
			set
			{
				fSpinners = value;
				Update(SHNUM.FLAGS);
			}
		}

		public NotificationSoftKey LeftSoftKey
		{
			get { return fLeftSoftKey; }
			set
			{
				fLeftSoftKey = value;
				Update(SHNUM.SOFTKEYS | SHNUM.SOFTKEYCMDS);
			}
		}

		public NotificationSoftKey RightSoftKey
		{
			get { return fRightSoftKey; }
			set
			{
				fRightSoftKey = value;
				Update(SHNUM.SOFTKEYS | SHNUM.SOFTKEYCMDS);
			}
		}

		/// <summary>
		/// True adds the notification to the shell, false removes it.
		/// </summary>
		public bool Visible
		{
			get { return fVisible; }
			set
			{
				if (value != fVisible)
				{
					if (value)
					{
						SHNOTIFICATIONDATA data = Data();
						NativeMethods.SHNotificationAdd(ref data);
					}
					else
					{
						NativeMethods.SHNotificationRemove(ref fClsid, fId);
					}
					fVisible = value;
				}
			}
		}

		internal void OnBalloonChanged(BalloonChangedEventArgs e)
		{
			if (BalloonChanged != null)
			{
				BalloonChanged(this, e);
			}
		}

		internal void OnResponseSubmitted(ResponseSubmittedEventArgs e)
		{
			if (ResponseSubmitted != null)
			{
				ResponseSubmitted(this, e);
			}
		}

		internal void OnSpinnerClick(SpinnerClickEventArgs e)
		{
			if (SpinnerClick != null)
			{
				SpinnerClick(this, e);
			}
		}

		internal void OnLeftSoftKeyClick(EventArgs e)
		{
			if (LeftSoftKeyClick != null)
			{
				LeftSoftKeyClick(this, e);
			}
		}

		internal void OnRightSoftKeyClick(EventArgs e)
		{
			if (RightSoftKeyClick != null)
			{
				RightSoftKeyClick(this, e);
			}
		}

		public void Dispose()
		{
			Visible = false;
			fNotifications.Remove(fId);
			if (fNotifications.Count == 0 && fWindow != null)
			{
				fWindow.Dispose();
				fWindow = null;
			}
		}

		/// <summary>
		/// Changes on a shown notification go to the shell at once; otherwise they wait for Visible.
		/// </summary>
		private void Update(SHNUM mask)
		{
			if (fVisible)
			{
				SHNOTIFICATIONDATA data = Data();
				NativeMethods.SHNotificationUpdate(mask, ref data);
			}
		}

		private SHNOTIFICATIONDATA Data()
		{
			SHNOTIFICATIONDATA data = new SHNOTIFICATIONDATA();
			data.cbStruct = Marshal.SizeOf(typeof(SHNOTIFICATIONDATA));
			data.dwID = fId;
			data.npPriority = SHNP.INFORM;
			data.csDuration = fInitialDuration / 1000;
			data.hicon = (fIcon != null) ? fIcon.Handle : IntPtr.Zero;
			data.grfFlags = (fSilent ? SHNF.SILENT : 0) | (fSpinners ? SHNF.SPINNERS : 0);
			data.clsid = fClsid;
			data.hwndSink = fWindow.Hwnd;
			data.pszHTML = fText;
			data.pszTitle = fCaption;
			if (fLeftSoftKey != null)
			{
				data.pszLeftTitle = fLeftSoftKey.Title;
				data.wpLeftCmd = (IntPtr)(fId << 8);
				data.grfLeftFlags = (int)fLeftSoftKey.Type;
			}
			if (fRightSoftKey != null)
			{
				data.pszRightTitle = fRightSoftKey.Title;
				data.wpRightCmd = (IntPtr)((fId << 8) | 1);
				data.grfRightFlags = (int)fRightSoftKey.Type;
			}
			return data;
		}
	}
}
