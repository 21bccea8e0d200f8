// Stand-in for Microsoft.WindowsMobile.Status.SystemProperty: the state the program watches.
namespace Microsoft.WindowsMobile.Status
{
	public enum SystemProperty
	{
		PhoneRoaming
	}
}
