namespace Twaddle.UI.Location
{
	/// <summary>
	/// No cell location service is reached from here, so this provider finds no location.
	/// </summary>
	public class GoogleMapsLocationProvider : ILocationProvider
	{
		public bool CurrentLocation(out GeoLocation location)
		{
			location = new GeoLocation();
			return false;
		}
	}
}
