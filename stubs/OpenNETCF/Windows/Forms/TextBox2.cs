// Stand-in for OpenNETCF.Windows.Forms.TextBox2: a TextBox whose window messages pass through a
// WndProc taking the Compact Framework's Message.
namespace OpenNETCF.Windows.Forms
{
	public class TextBox2 : System.Windows.Forms.TextBox
	{
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			Microsoft.WindowsCE.Forms.Message message = Microsoft.WindowsCE.Forms.Message.Create(m.HWnd, m.Msg, m.WParam, m.LParam);
			WndProc(ref message);
			m.Result = message.Result;
		}

		protected virtual void WndProc(ref Microsoft.WindowsCE.Forms.Message m)
		{
			System.Windows.Forms.Message message = System.Windows.Forms.Message.Create(m.HWnd, m.Msg, m.WParam, m.LParam);
			base.WndProc(ref message);
			m.Result = message.Result;
		}
	}
}
