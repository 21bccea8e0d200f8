using System;
using Twaddle.UI.Utilities;
using System.Runtime.InteropServices;
using System.Threading;

namespace Twaddle.UI.Location
{
	// Based on http://www.opennetcf.org/Forums/topic1686.aspx

	/// <summary>
	/// Returns information about the current cell tower being used by the device
	/// </summary>
	public class CurrentCellTower
	{
		[DllImport("ril.dll")]
		private static extern IntPtr RIL_Initialize(UInt32 dwIndex, RILRESULTCALLBACK pfnResult, RILNOTIFYCALLBACK pfnNotify, UInt32 dwNotificationClasses, UInt32 dwParam, out IntPtr lphRil);

		[DllImport("ril.dll")]
		private static extern IntPtr RIL_GetCellTowerInfo(IntPtr hRil);

		[DllImport("ril.dll")]
		private static extern IntPtr RIL_Hangup(IntPtr hRil);

		[DllImport("ril.dll")]
		private static extern IntPtr RIL_Deinitialize(IntPtr hRil);

		/// <summary>
		/// RIL_RESULT_OK: the reply carries the requested data.
		/// </summary>
		private const uint kResultOk = 0x00000001;

		/// <summary>
		/// How long the constructor waits for the radio's reply, in milliseconds.
		/// </summary>
		private const int kReplyTimeout = 10000;

		public static IntPtr hRil;
		private CellTower fLocation;
		private AutoResetEvent fWaitHandle;
		// Held for as long as the radio may call back, so the collector keeps the delegate.
		private RILRESULTCALLBACK fCallback;

		public CurrentCellTower()
		{
			fLocation = new CellTower();
			fWaitHandle = new AutoResetEvent(false);
			IntPtr hril = IntPtr.Zero;
			IntPtr hr = IntPtr.Zero;

			// Only the result callback is passed; a non-zero return means initialisation failed
			// and Information keeps empty tower values.
			fCallback = new RILRESULTCALLBACK(CellDataCallback);
			hr = RIL_Initialize(1, fCallback, null, 0, 0, out hril);
			if (hr != IntPtr.Zero)
			{
				return;
			}

			// The request is answered asynchronously through CellDataCallback, which fills
			// fTowerDetails. A negative result is an error code: no reply will come.
			hr = RIL_GetCellTowerInfo(hril);

			// Without a reply in time, or on an error, Information keeps empty tower values.
			bool replied = ((int)hr.ToInt64() >= 0) && fWaitHandle.WaitOne(kReplyTimeout, false);

			// Deinitialise only after the callback has fired or the wait has ended, since the
			// handle must stay open until the data arrives.
			RIL_Deinitialize(hril);
			if (!replied || (fTowerDetails == null))
			{
				return;
			}

			// set the location info

			fLocation.TowerId = Convert.ToInt32(fTowerDetails.dwCellID);
			// Each field is an unsigned 32-bit value; Convert.ToInt32 throws on values above
			// Int32.MaxValue.
			fLocation.LocationAreaCode = Convert.ToInt32(fTowerDetails.dwLocationAreaCode);
			fLocation.MobileCountryCode = Convert.ToInt32(fTowerDetails.dwMobileCountryCode);
			fLocation.MobileNetworkCode = Convert.ToInt32(fTowerDetails.dwMobileNetworkCode);
		}

		public CellTower Information
		{
			get
			{
				return fLocation;
			}
		}

		public delegate void RILRESULTCALLBACK(uint dwCode, IntPtr hrCmdID, IntPtr lpData, uint cbData, uint dwParam);
		public delegate void RILNOTIFYCALLBACK(uint dwCode, IntPtr lpData, uint cbData, uint dwParam);

		private RILCELLTOWERINFO fTowerDetails;

		/// <summary>
		/// Receives the cell tower details and releases fWaitHandle so the non-async
		/// logic in the Constructor may continue
		/// </summary>
		/// <param name="dwCode"></param>
		/// <param name="hrCmdID"></param>
		/// <param name="lpData"></param>
		/// <param name="cbData"></param>
		/// <param name="dwParam"></param>
		public void CellDataCallback(uint dwCode, IntPtr hrCmdID, IntPtr lpData, uint cbData, uint dwParam)
		{
			// A fresh object every time, because PtrToStructure needs a class instance to copy
			// into. An error reply carries no tower data, and leaves fTowerDetails null.
			if ((dwCode == kResultOk) && (lpData != IntPtr.Zero) && (cbData >= Marshal.SizeOf(typeof(RILCELLTOWERINFO))))
			{
				fTowerDetails = new RILCELLTOWERINFO();

				Marshal.PtrToStructure(lpData, fTowerDetails);
			}

			// Must come last so the constructor only reads fTowerDetails once it is fully filled.
			fWaitHandle.Set();
		}

		/// <summary>
		/// Undocumented P/Invoke structure.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		class RILCELLTOWERINFO
		{
			/// <summary>
			/// Field offsets are fixed at four-byte steps and must match the native layout exactly;
			/// the unread fields keep the later offsets in place.
			/// </summary>
			[FieldOffset(0x00)]
			private UInt32 dwSize;
			[FieldOffset(0x04)]
			private UInt32 dwParams;
			[FieldOffset(0x08)]
			public UInt32 dwMobileCountryCode;
			[FieldOffset(0x0C)]
			public UInt32 dwMobileNetworkCode;
			[FieldOffset(0x10)]
			public UInt32 dwLocationAreaCode;
			[FieldOffset(0x14)]
			public UInt32 dwCellID;
			[FieldOffset(0x18)]
			private UInt32 dwBaseStationID;
			[FieldOffset(0x1C)] 
			private UInt32 dwBroadcastControlChannel;
			[FieldOffset(0x20)]
			private UInt32 dwRxLevel;
			[FieldOffset(0x24)]
			private UInt32 dwRxLevelFull;
			[FieldOffset(0x28)]
			private UInt32 dwRxLevelSub;
			[FieldOffset(0x2C)]
			private UInt32 dwRxQuality;
			[FieldOffset(0x30)]
			private UInt32 dwRxQualityFull;
			[FieldOffset(0x34)]
			private UInt32 dwRxQualitySub;
		};
	}
}
