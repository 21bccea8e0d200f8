using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Twaddle.Common.Twitter.Types;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Tests.Support;
using Twaddle.UI.Controls;
using Twaddle.UI.MiniDI;
using Twaddle.UI.Utilities;
using Xunit;

namespace Twaddle.Tests.Posting
{
	/// <summary>
	/// Takes a compose form's item as the main form does: into the pending queue, due after Delay
	/// seconds (the PostDelay setting); keeps the last one.
	/// </summary>
	public class Queue : IPostFormHandler, ISendDirectMessageFormHandler
	{
		public int Delay;
		public IPendingTweet Tweet;
		public IPendingDirectMessage Message;

		public void Cancelled(BaseForm form)
		{
		}

		public void Submitted(BaseForm form, IPendingTweet pending)
		{
			Tweet = pending;
			pending.SendAt = DateTime.Now.AddSeconds(Delay);
			PendingItemManager.Instance.AddItem(pending);
		}

		public void Submitted(BaseForm form, IPendingDirectMessage pending)
		{
			Message = pending;
			pending.SendAt = DateTime.Now.AddSeconds(Delay);
			PendingItemManager.Instance.AddItem(pending);
		}
	}

	/// <summary>
	/// The pending item events as the views get them, by item: the event names in the order raised
	/// and what the server answered.
	/// </summary>
	public sealed class PendingEvents : IDisposable
	{
		private IEventSource fSource = Container.Resolver.Resolve<IEventSource>();
		private List<KeyValuePair<Guid, string>> fRaised = new List<KeyValuePair<Guid, string>>();
		private Dictionary<Guid, object> fResults = new Dictionary<Guid, object>();

		public PendingEvents()
		{
			fSource.PendingTweetCreated += TweetCreated;
			fSource.PendingTweetUpdated += TweetUpdated;
			fSource.PendingTweetCancelled += TweetCancelled;
			fSource.PendingTweetSent += TweetSent;
			fSource.PendingTweetFailed += TweetFailed;
			fSource.PendingDirectMessageCreated += MessageCreated;
			fSource.PendingDirectMessageUpdated += MessageUpdated;
			fSource.PendingDirectMessageCancelled += MessageCancelled;
			fSource.PendingDirectMessageSent += MessageSent;
			fSource.PendingDirectMessageFailed += MessageFailed;
		}

		public List<string> Of(Guid id)
		{
			List<string> names = new List<string>();
			lock (fRaised)
			{
				foreach (KeyValuePair<Guid, string> raised in fRaised)
				{
					if (raised.Key == id)
					{
						names.Add(raised.Value);
					}
				}
			}
			return names;
		}

		/// <summary>
		/// Waits for the item's last event to be the given one.
		/// </summary>
		public void WaitFor(Guid id, string name)
		{
			Plugins.WaitFor(() => { List<string> names = Of(id); return names.Count > 0 && names[names.Count - 1] == name; });
		}

		public IStatus Status(Guid id)
		{
			WaitFor(id, "Sent");
			lock (fRaised)
				return (IStatus)fResults[id];
		}

		public IDirectMessage DirectMessage(Guid id)
		{
			WaitFor(id, "Sent");
			lock (fRaised)
				return (IDirectMessage)fResults[id];
		}

		private void Add(Guid id, string name, object result)
		{
			lock (fRaised)
			{
				fRaised.Add(new KeyValuePair<Guid, string>(id, name));
				if (result != null)
				{
					fResults[id] = result;
				}
			}
		}

		private void TweetCreated(IPlugin plugin, IPendingTweet tweet) { Add(tweet.Id, "Created", null); }
		private void TweetUpdated(IPlugin plugin, List<IPendingTweet> tweets) { tweets.ForEach(t => Add(t.Id, "Updated", null)); }
		private void TweetCancelled(IPlugin plugin, IPendingTweet tweet) { Add(tweet.Id, "Cancelled", null); }
		private void TweetSent(IPlugin plugin, IPendingTweet tweet, IStatus result) { Add(tweet.Id, "Sent", result); }
		private void TweetFailed(IPlugin plugin, IPendingTweet tweet) { Add(tweet.Id, "Failed", null); }
		private void MessageCreated(IPlugin plugin, IPendingDirectMessage message) { Add(message.Id, "Created", null); }
		private void MessageUpdated(IPlugin plugin, List<IPendingDirectMessage> messages) { messages.ForEach(m => Add(m.Id, "Updated", null)); }
		private void MessageCancelled(IPlugin plugin, IPendingDirectMessage message) { Add(message.Id, "Cancelled", null); }
		private void MessageSent(IPlugin plugin, IPendingDirectMessage message, IDirectMessage result) { Add(message.Id, "Sent", result); }
		private void MessageFailed(IPlugin plugin, IPendingDirectMessage message) { Add(message.Id, "Failed", null); }

		public void Dispose()
		{
			fSource.PendingTweetCreated -= TweetCreated;
			fSource.PendingTweetUpdated -= TweetUpdated;
			fSource.PendingTweetCancelled -= TweetCancelled;
			fSource.PendingTweetSent -= TweetSent;
			fSource.PendingTweetFailed -= TweetFailed;
			fSource.PendingDirectMessageCreated -= MessageCreated;
			fSource.PendingDirectMessageUpdated -= MessageUpdated;
			fSource.PendingDirectMessageCancelled -= MessageCancelled;
			fSource.PendingDirectMessageSent -= MessageSent;
			fSource.PendingDirectMessageFailed -= MessageFailed;
		}
	}

	/// <summary>
	/// What a user does around the compose forms: choosing an item menu entry, and typing into the
	/// form that opens and choosing Post.
	/// </summary>
	public static class Compose
	{
		/// <summary>
		/// The entry of that text from a menu plug-in made as MenuItemFactory makes them.
		/// </summary>
		public static MenuItem Entry(string plugin, Func<IMenuPlugin, ICollection<IMenuItemInfo>> items, string text)
		{
			Twaddle.UI.Utilities.Plugin info = Plugins.Info<IMenuPlugin>(plugin);
			IMenuPlugin menu = info.CreateInstance<IMenuPlugin>();
			menu.Init(Container.ResolverFor(info, menu));
			foreach (IMenuItemInfo item in items(menu) ?? new IMenuItemInfo[0])
			{
				if (item.MenuItem.Text == text)
				{
					return item.MenuItem;
				}
			}
			return null;
		}

		/// <summary>
		/// Runs open, which shows a compose form modally as FormCreator does; once the form is up,
		/// gives its text box to type, hands its item to the queue and chooses Post.
		/// </summary>
		public static BaseUpdateControl Post(Action open, Queue queue, Action<BaseUpdateControl> type)
		{
			BaseUpdateControl box = null;
			using (Timer timer = new Timer())
			{
				timer.Interval = 50;
				timer.Tick += delegate
				{
					foreach (Form form in Application.OpenForms)
					{
						if (form.Visible && (form is PostForm || form is SendDirectMessageForm))
						{
							timer.Stop();
							box = Box(form);
							type(box);
							if (form is PostForm)
								((PostForm)form).Handler = queue;
							else
								((SendDirectMessageForm)form).Handler = queue;
							form.Menu.MenuItems[0].PerformClick();
							return;
						}
					}
				};
				Plugins.OnUIThread(timer.Start);
				open();
			}
			Assert.NotNull(box);
			return box;
		}

		private static BaseUpdateControl Box(Control parent)
		{
			foreach (Control control in parent.Controls)
			{
				BaseUpdateControl box = (control as BaseUpdateControl) ?? Box(control);
				if (box != null)
				{
					return box;
				}
			}
			return null;
		}

		public static T Parse<T>(string xml) where T : class
		{
			using (IXmlDeserialiser<T> reader = XmlSerialiserFactory.Get<T>())
				return reader.Deserialise(xml);
		}
	}
}
