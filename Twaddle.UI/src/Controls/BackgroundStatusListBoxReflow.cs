/*
 * Defers reflowing a status list control by queueing a command on the resolved command queue. When
 * the command runs, it calls ReflowItems on the control, switching to the control's thread through
 * Invoke when needed. It reports success with a result of zero.
 */
using System.Drawing;
using Twaddle.Interface;
using Twaddle.Common.UI;

namespace Twaddle.UI.Controls
{
	public static class BackgroundStatusListBoxReflow
	{
		private class BackgroundStatusListBoxReflowCommand : ICommand<int>
		{
			private IStatusListControl fControl;

			public BackgroundStatusListBoxReflowCommand(IStatusListControl control)
			{
				fControl = control;
			}

			public string Id
			{
				get
				{
					return string.Format("BackgroundStatusListBoxReflowCommand_{0}", fControl.GetType().FullName);
				}
			}

			public bool Perform(out int result)
			{
				result = 0;
				System.Windows.Forms.UserControl uc = fControl as System.Windows.Forms.UserControl;
				if (uc.InvokeRequired)
				{
					uc.Invoke(new AnonymousDelegate(() => { fControl.ReflowItems(); }));
				}
				else
				{
					fControl.ReflowItems();
				}
				return true;
			}

			public bool RequiresNetwork
			{
				get
				{
					return false;
				}
			}
		}

		/// <summary>
		/// The size argument is not used; only the sender goes into the queued command.
		/// </summary>
		public static void ReflowControl(IStatusListControl sender, System.Drawing.Size size)
		{
			// queue for later
			MiniDI.Container.Resolver.Resolve<ICommandQueue>().Queue(new BackgroundStatusListBoxReflowCommand(sender));
		}
	}
}
