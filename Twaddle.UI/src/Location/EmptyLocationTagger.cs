/*
 * Implements the location tagger by always reporting success with an empty location.
 */
namespace Twaddle.UI.Location
{
    public class EmptyLocationTagger : ILocationTagger
    {
        public bool GetLocation(out string location)
        {
            location = string.Empty;
            return true;
        }
    }
}
