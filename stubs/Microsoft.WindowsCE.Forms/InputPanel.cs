// Stand-in for Microsoft.WindowsCE.Forms.InputPanel: there is no soft input panel here, so it is
// never enabled and the whole working area stays visible.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel : Component
	{
		public event EventHandler EnabledChanged;

		public bool Enabled
		{
			get { return false; }
			set { }
		}

		public Rectangle Bounds
		{
			get { return Rectangle.Empty; }
		}

		public Rectangle VisibleDesktop
		{
			get { return Screen.PrimaryScreen.WorkingArea; }
		}
	}
}
