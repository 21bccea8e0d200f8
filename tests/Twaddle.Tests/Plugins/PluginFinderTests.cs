/*
 * Checks the exact number of plug-ins of each interface that PluginFinder finds in the plug-in
 * folder; adding or removing a plug-in changes these counts.
 */
using Twaddle.Interface;
using Twaddle.UI.Utilities;
using Xunit;

namespace Twaddle.Tests.PluginLoading
{
	[Collection("Program")]
	public class PluginFinderTests
	{
		[Fact]
		public void FindsEveryKindInThePluginFolder()
		{
			Assert.Equal(7, PluginFinder.Plugins<ITaskPlugin>().Count);
			Assert.Equal(6, PluginFinder.Plugins<IFormControlPlugin>().Count);
			Assert.Equal(2, PluginFinder.Plugins<IEventResponderPlugin>().Count);
			Assert.Equal(11, PluginFinder.Plugins<IMenuPlugin>().Count);
			Assert.Equal(1, PluginFinder.Plugins<IPostFormControlPlugin>().Count);
			Assert.Equal(2, PluginFinder.Plugins<IPendingItemProcessorPlugin>().Count);
			// No plug-in in the folder provides a send-message form control.
			Assert.Empty(PluginFinder.Plugins<ISendMessageFormControlPlugin>());
		}
	}
}
