/*
 * Asks the providers in list order, stops at the first that reports a location, and returns its
 * text when not empty.
 */
using System.Collections.Generic;

using Twaddle.Interface;

namespace Twaddle.UI.Location
{
	public class CurrentLocationTagger : ILocationTagger
	{
		private List<ILocationProvider> fProviders;

		public CurrentLocationTagger()
		{
			fProviders = new List<ILocationProvider>();
			
			fProviders.Add(new GoogleMapsLocationProvider());
		}
		
		#region ILocationTagger Members
		
		public bool GetLocation(out string result)
		{
			bool success = false;
			bool found = false;

			GeoLocation location = new GeoLocation();

			foreach (ILocationProvider provider in fProviders)
			{
				if (provider.CurrentLocation(out location))
				{
					found = true;
					break;
				}
			}
			
			// A first success with an empty location still returns false and an empty string;
			// later providers are not tried.
			if (found == true && location.IsEmpty() == false)
			{
				result = location.ToString();
				success = true;
			}
			else
				result = string.Empty;

			return success;
		}

		#endregion
	}
}
