/*
 * Returns the location string given at construction, unchanged, and always reports success, even
 * for null or empty.
 */
using Twaddle.Interface;

namespace Twaddle.UI.Location
{
	public class StringLocationTagger : ILocationTagger
	{
		private string fLocation;

		public StringLocationTagger(string location)
		{
			fLocation = location;
		}
		
		#region ILocationTagger Members

		public bool GetLocation(out string location)
		{
			location = fLocation;

			return true;
		}

		#endregion	
	}
}
