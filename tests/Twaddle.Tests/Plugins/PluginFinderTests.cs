using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Twaddle.Interface;
using Twaddle.Tests.Support;
using Twaddle.UI.Controls;
using Twaddle.UI.Utilities;
using Xunit;

namespace Twaddle.Tests.PluginLoading
{
	[Collection("Program")]
	public class PluginFinderTests
	{
		private class TappableIconBar : IconBar
		{
			public void Tap(int x, int y)
			{
				MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
				OnMouseDown(e);
				OnMouseUp(e);
			}
		}

		private ProgramFixture fProgram;

		public PluginFinderTests(ProgramFixture program)
		{
			fProgram = program;
		}

		[Fact]
		public void FindsEveryKindInThePluginFolder()
		{
			Assert.Equal(7, PluginFinder.Plugins<ITaskPlugin>().Count);
			Assert.Equal(6, PluginFinder.Plugins<IFormControlPlugin>().Count);
			Assert.Equal(2, PluginFinder.Plugins<IEventResponderPlugin>().Count);
			Assert.Equal(11, PluginFinder.Plugins<IMenuPlugin>().Count);
			Assert.Equal(1, PluginFinder.Plugins<IPostFormControlPlugin>().Count);
			Assert.Equal(2, PluginFinder.Plugins<IPendingItemProcessorPlugin>().Count);
			Assert.Empty(PluginFinder.Plugins<ISendMessageFormControlPlugin>());
		}

		/// <summary>
		/// Each form plug-in builds its view and its icon from its own folder as SetupPlugins does,
		/// ahead of post and settings; tapping its tile (the second row through the expander) hands
		/// that view to the switch.
		/// </summary>
		[Fact]
		public void EachFormPluginGetsATileThatSwitchesToItsView()
		{
			TappableIconBar bar = new TappableIconBar();
			bar.Size = new Size(240, 38);
			IIconBarItemFactory factory = fProgram.Resolver.Resolve<IIconBarItemFactory>();
			bar.AddItems(new IIconBarItem[] { factory.CreateItem(null), factory.CreateItem(null) });
			foreach (Twaddle.UI.Utilities.Plugin plugin in PluginFinder.Plugins<IFormControlPlugin>())
			{
				IFormControlPlugin instance = plugin.CreateInstance<IFormControlPlugin>();
				Twaddle.UI.MiniDI.IDependencyInjector injector = null;
				IDependencyResolver resolver = Twaddle.UI.MiniDI.Container.ResolverFor(plugin, instance, ref injector);
				IFormControl control = instance.InstantiateFormControl(resolver);
				IDisposableImage icon = control.Icon;
				Assert.NotNull(control.UserControl);
				Assert.NotNull(icon);
				bar.AddItem(new RelatedIconBarItem<IFormControl>(resolver.Resolve<IIconBarItemFactory>().CreateItem(icon), control), 0);
			}

			List<string> views = new List<string>();
			bar.SelectedItemChanged += delegate(IIconBar sender, IIconBarItem item)
			{
				views.Add(((RelatedIconBarItem<IFormControl>)item).Tag.DisplayName);
			};
			Size tile = bar.ItemAt(0).RequiredSize(bar, null, bar.ClientRectangle);
			int columns = (bar.Width - tile.Width) / tile.Width;
			bar.Tap(bar.Width - 1, tile.Height / 2);
			foreach (int i in new int[] { 1, 2, 3, 4, 5, 0 })
			{
				bar.Tap((i % columns) * tile.Width + 1, (i / columns) * tile.Height + 1);
			}

			views.Sort(StringComparer.Ordinal);
			Assert.Equal(new string[] { "@Replies", "Friends", "Received DMs", "Retweets to me", "Timeline", "Your Tweets" }, views);
		}
	}
}
