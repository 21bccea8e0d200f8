// Stand-in for OpenNETCF.Windows.Forms.IMessageFilter: a filter that sees window messages in the
// Compact Framework's Message form.
namespace OpenNETCF.Windows.Forms
{
	public interface IMessageFilter
	{
		bool PreFilterMessage(ref Microsoft.WindowsCE.Forms.Message m);
	}
}
