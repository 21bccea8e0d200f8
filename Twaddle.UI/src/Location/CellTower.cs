namespace Twaddle.UI.Location
{
	/// <summary>
	/// The identity of a mobile cell as the radio reports it.
	/// </summary>
	public class CellTower
	{
		private int fTowerId;
		private int fLocationAreaCode;
		private int fMobileCountryCode;
		private int fMobileNetworkCode;

		public int TowerId
		{
			get { return fTowerId; }
			set { fTowerId = value; }
		}

		public int LocationAreaCode
		{
			get { return fLocationAreaCode; }
			set { fLocationAreaCode = value; }
		}

		public int MobileCountryCode
		{
			get { return fMobileCountryCode; }
			set { fMobileCountryCode = value; }
		}

		public int MobileNetworkCode
		{
			get { return fMobileNetworkCode; }
			set { fMobileNetworkCode = value; }
		}
	}
}
