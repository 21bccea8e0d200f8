// Stand-in for Microsoft.WindowsMobile.Status.SystemState: a phone that is not roaming and has no
// camera. Every watched value is 0 and never changes.
using System;

namespace Microsoft.WindowsMobile.Status
{
	public class SystemState : IDisposable
	{
		public SystemState(SystemProperty property)
		{
		}

		public event ChangeEventHandler Changed;

		public object CurrentValue
		{
			get { return 0; }
		}

		public static bool CameraPresent
		{
			get { return false; }
		}

		public void Dispose()
		{
		}
	}
}
