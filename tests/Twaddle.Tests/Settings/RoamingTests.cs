using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Microsoft.WindowsMobile.Status;
using Twaddle.Interface;
using Twaddle.Tests.Support;
using Twaddle.UI;
using Xunit;

namespace Twaddle.Tests.Configuration
{
	/// <summary>
	/// The stand-in phone never changes its roaming state by itself, so the main form's own handler
	/// of that change is called as the phone would call it (on a form that is not shown, as the
	/// handler uses nothing of the form).
	/// </summary>
	[Collection("Program")]
	public class RoamingTests : IDisposable
	{
		private TwaddleForm fForm;

		public RoamingTests(ProgramFixture program)
		{
			fForm = (TwaddleForm)FormatterServices.GetUninitializedObject(typeof(TwaddleForm));
			GC.SuppressFinalize(fForm);
		}

		public void Dispose()
		{
			AppSettings.Set("NoDataWhenRoaming", false);
			RoamingChanged(0);
		}

		[Fact]
		public void RoamingWithNoDataWhenRoamingHoldsNetworkCommandsUntilItEnds()
		{
			AppSettings.Set("NoDataWhenRoaming", true);
			RoamingChanged(1);
			ProbeCommand network = ProbeCommand.Queue(true);
			Assert.True(ProbeCommand.Queue(false).Done.WaitOne(10000));
			Assert.False(network.Done.WaitOne(500));

			RoamingChanged(0);
			Assert.True(network.Done.WaitOne(10000));

			AppSettings.Set("NoDataWhenRoaming", false);
			RoamingChanged(1);
			Assert.True(ProbeCommand.Queue(true).Done.WaitOne(10000));
		}

		private void RoamingChanged(int roaming)
		{
			ChangeEventArgs args = (ChangeEventArgs)Activator.CreateInstance(typeof(ChangeEventArgs),
				BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { roaming }, null);
			typeof(TwaddleForm).GetMethod("RoamingChanged", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(fForm, new object[] { null, args });
		}

		/// <summary>
		/// A command that only tells when it has run.
		/// </summary>
		private class ProbeCommand : ICommand<int>
		{
			public readonly ManualResetEvent Done = new ManualResetEvent(false);
			private bool fRequiresNetwork;

			private ProbeCommand(bool requiresNetwork)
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
}
