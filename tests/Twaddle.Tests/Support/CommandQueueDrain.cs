using System.Threading;
using Twaddle.Interface;
using Xunit;

namespace Twaddle.Tests.Support
{
	/// <summary>
	/// Waits until the program's command queue has run what is queued now, and then what those
	/// commands queued in turn (an event raised by a task, then the work its listeners queue).
	/// </summary>
	public static class CommandQueueDrain
	{
		public static void Wait()
		{
			for (int round = 0; round < 2; round++)
			{
				Assert.True(ProbeCommand.Queue(false).Done.WaitOne(30000), "the command queue did not reach the probe");
			}
		}
	}

	/// <summary>
	/// A command that only tells when it has run.
	/// </summary>
	public class ProbeCommand : ICommand<int>
	{
		public readonly ManualResetEvent Done = new ManualResetEvent(false);
		private bool fRequiresNetwork;

		public ProbeCommand(bool requiresNetwork)
		{
			fRequiresNetwork = requiresNetwork;
		}

		public static ProbeCommand Queue(bool requiresNetwork)
		{
			ProbeCommand probe = new ProbeCommand(requiresNetwork);
			Twaddle.UI.CommandQueue.Manager.Queue(probe);
			return probe;
		}

		public string Id { get { return "Probe"; } }
		public bool RequiresNetwork { get { return fRequiresNetwork; } }

		public bool Perform(out int result)
		{
			result = 0;
			Done.Set();
			return true;
		}
	}
}
