/*
 * Both interfaces report success as a bool and pass the value out.
 */
namespace Twaddle.UI.Location
{
    public interface ILocationTagger
    {
        bool GetLocation(out string location);
    }

    public interface ILocationProvider
    {
        bool CurrentLocation(out GeoLocation location);
    }
}
