// Stand-in for Microsoft.WindowsCE.Forms.MobileDevice: the device never asks to hibernate here.
using System;

namespace Microsoft.WindowsCE.Forms
{
	public static class MobileDevice
	{
		public static event EventHandler Hibernate;
	}
}
