using System.Globalization;

namespace Twaddle.UI.Location
{
	/// <summary>
	/// A latitude and longitude; a new one is empty until both are set.
	/// </summary>
	public class GeoLocation
	{
		private double? fLatitude;
		private double? fLongitude;

		public double? Latitude
		{
			get { return fLatitude; }
			set { fLatitude = value; }
		}

		public double? Longitude
		{
			get { return fLongitude; }
			set { fLongitude = value; }
		}

		public bool IsEmpty()
		{
			return !fLatitude.HasValue || !fLongitude.HasValue;
		}

		/// <summary>
		/// The tag text, e.g. "51.5074,-0.1278".
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0},{1}", fLatitude, fLongitude);
		}
	}
}
