using System;
using System.Collections.Generic;
using System.Threading;

using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.UI.Events;
using Twaddle.UI.MiniDI;

namespace Twaddle.UI.Utilities
{
	/// <summary>
	/// Holds outgoing tweets and direct messages until their SendAt time, then runs the enabled
	/// pending item processors over them and sends them through the command queue. Every change
	/// of state is raised as a pending item event, with no plugin as its source.
	/// </summary>
	public class PendingItemManager : IPendingItemManager
	{
		private delegate bool SendDelegate<TResult>(out TResult result);

		private static PendingItemManager fInstance = new PendingItemManager();

		/// <summary>
		/// One timer per waiting item, keyed by the item's Id; an item is waiting while it has one.
		/// </summary>
		private Dictionary<Guid, Timer> fWaiting = new Dictionary<Guid, Timer>();
		private List<IPendingItemProcessorPlugin> fProcessors;
		private object fProcessorsLock = new object();

		public static PendingItemManager Instance
		{
			get { return fInstance; }
		}

		public void AddItem(IPendingTweet pending)
		{
			pending.Status = PendingStatus.Pending;
			Raiser.OnPendingTweetCreated(null, pending);
			Wait(pending.Id, pending.SendAt, SendTweet, pending);
		}

		public void AddItem(IPendingDirectMessage pending)
		{
			pending.Status = PendingStatus.Pending;
			Raiser.OnPendingDirectMessageCreated(null, pending);
			Wait(pending.Id, pending.SendAt, SendMessage, pending);
		}

		#region IPendingItemManager Members

		/// <summary>
		/// Stops a waiting item from being sent. One already being sent is still sent.
		/// </summary>
		public void Cancel(IPendingTweet pending)
		{
			Stop(pending.Id);
			Raiser.OnPendingTweetCancelled(null, pending);
		}

		/// <summary>
		/// Sends a failed item again straight away.
		/// </summary>
		public void Resend(IPendingTweet pending)
		{
			pending.Status = PendingStatus.Pending;
			pending.SendAt = DateTime.Now;
			Raiser.OnPendingTweetUpdated(null, new List<IPendingTweet>(new IPendingTweet[] { pending }));
			Wait(pending.Id, pending.SendAt, SendTweet, pending);
		}

		public void Cancel(IPendingDirectMessage pending)
		{
			Stop(pending.Id);
			Raiser.OnPendingDirectMessageCancelled(null, pending);
		}

		public void Resend(IPendingDirectMessage pending)
		{
			pending.Status = PendingStatus.Pending;
			pending.SendAt = DateTime.Now;
			Raiser.OnPendingDirectMessageUpdated(null, new List<IPendingDirectMessage>(new IPendingDirectMessage[] { pending }));
			Wait(pending.Id, pending.SendAt, SendMessage, pending);
		}

		#endregion

		#region Sending

		/// <summary>
		/// Runs on a timer thread at SendAt. The processors run inside the queued command, as they
		/// may use the network (URL shortening, picture upload), and the text is read after them.
		/// </summary>
		private void SendTweet(object state)
		{
			IPendingTweet pending = (IPendingTweet)state;
			if (!Stop(pending.Id))
			{
				return;
			}

			pending.Status = PendingStatus.Sending;
			Raiser.OnPendingTweetUpdated(null, new List<IPendingTweet>(new IPendingTweet[] { pending }));

			Queue<IStatus, IPendingTweet>(pending.Id, pending, delegate(out IStatus result)
			{
				foreach (IPendingItemProcessorPlugin processor in Processors())
				{
					processor.PreProcess(pending);
				}
				IUserInfo user = Container.Resolver.Resolve<IUserInfo>();
				return new StatusUpdate(Container.Resolver, user.OAuthToken, user.OAuthSecret, pending.Content, pending.InReplyToId, null, null, false).Perform(out result);
			}, TweetSent, TweetFailed, TweetException);
		}

		/// <summary>
		/// The views read a sent item back from the cache by its id, so it is put there first.
		/// </summary>
		private void TweetSent(ICommand<IStatus> command, IPendingTweet pending, IStatus result)
		{
			Container.Resolver.Resolve<ICache<long, IStatus>>().Insert(result.Id, result);
			foreach (IPendingItemProcessorPlugin processor in Processors())
			{
				processor.PostProcess(pending, result);
			}
			Raiser.OnPendingTweetSent(null, pending, result);
		}

		private void TweetFailed(ICommand<IStatus> command, IPendingTweet pending)
		{
			pending.Status = PendingStatus.Failed;
			Raiser.OnPendingTweetFailed(null, pending);
		}

		private void TweetException(ICommand<IStatus> command, IPendingTweet pending, Exception ex)
		{
			TweetFailed(command, pending);
		}

		private void SendMessage(object state)
		{
			IPendingDirectMessage pending = (IPendingDirectMessage)state;
			if (!Stop(pending.Id))
			{
				return;
			}

			pending.Status = PendingStatus.Sending;
			Raiser.OnPendingDirectMessageUpdated(null, new List<IPendingDirectMessage>(new IPendingDirectMessage[] { pending }));

			Queue<IDirectMessage, IPendingDirectMessage>(pending.Id, pending, delegate(out IDirectMessage result)
			{
				foreach (IPendingItemProcessorPlugin processor in Processors())
				{
					processor.PreProcess(pending);
				}
				IUserInfo user = Container.Resolver.Resolve<IUserInfo>();
				return new DirectMessageNewCommand(Container.Resolver, user.OAuthToken, user.OAuthSecret, pending.Content, pending.ToUserId).Perform(out result);
			}, MessageSent, MessageFailed, MessageException);
		}

		private void MessageSent(ICommand<IDirectMessage> command, IPendingDirectMessage pending, IDirectMessage result)
		{
			Container.Resolver.Resolve<ICache<long, IDirectMessage>>().Insert(result.Id, result);
			foreach (IPendingItemProcessorPlugin processor in Processors())
			{
				processor.PostProcess(pending, result);
			}
			Raiser.OnPendingDirectMessageSent(null, pending, result);
		}

		private void MessageFailed(ICommand<IDirectMessage> command, IPendingDirectMessage pending)
		{
			pending.Status = PendingStatus.Failed;
			Raiser.OnPendingDirectMessageFailed(null, pending);
		}

		private void MessageException(ICommand<IDirectMessage> command, IPendingDirectMessage pending, Exception ex)
		{
			MessageFailed(command, pending);
		}

		#endregion

		#region Private

		private IEventRaiser Raiser
		{
			get { return Container.Resolver.Resolve<IEventRaiser>(); }
		}

		/// <summary>
		/// The timer is stored under the lock it was made in, so one due at once still finds it.
		/// </summary>
		private void Wait(Guid id, DateTime sendAt, TimerCallback send, object pending)
		{
			long due = Math.Max(0, (long)(sendAt - DateTime.Now).TotalMilliseconds);
			lock (fWaiting)
			{
				Stop(id);
				fWaiting[id] = new Timer(send, pending, due, Timeout.Infinite);
			}
		}

		/// <summary>
		/// Returns false when the item was not waiting (cancelled, or already sending).
		/// </summary>
		private bool Stop(Guid id)
		{
			lock (fWaiting)
			{
				Timer timer;
				if (!fWaiting.TryGetValue(id, out timer))
				{
					return false;
				}
				timer.Dispose();
				fWaiting.Remove(id);
				return true;
			}
		}

		private void Queue<TResult, TPending>(Guid id, TPending pending, SendDelegate<TResult> send,
			SuccessDelegate<TResult, TPending> success, FailDelegate<TResult, TPending> fail, ExceptionDelegate<TResult, TPending> exception)
		{
			Container.Resolver.Resolve<ICommandQueue>().Queue<TResult, TPending>(new SendCommand<TResult>(string.Format("PendingItemSend_{0}", id), send), pending, success, fail, exception);
		}

		/// <summary>
		/// The enabled processor plugins, made and initialised on first use.
		/// </summary>
		private List<IPendingItemProcessorPlugin> Processors()
		{
			lock (fProcessorsLock)
			{
				if (fProcessors == null)
				{
					fProcessors = new List<IPendingItemProcessorPlugin>();
					foreach (Plugin info in PluginFinder.Plugins<IPendingItemProcessorPlugin>())
					{
						if (AppSettings.Get<bool>(Constants.Settings.Plugins.EnableKey(info), true))
						{
							IPendingItemProcessorPlugin processor = info.CreateInstance<IPendingItemProcessorPlugin>();
							processor.Initialise(Container.ResolverFor(info, processor));
							fProcessors.Add(processor);
						}
					}
				}
				return fProcessors;
			}
		}

		private class SendCommand<TResult> : ICommand<TResult>
		{
			private string fId;
			private SendDelegate<TResult> fSend;

			public SendCommand(string id, SendDelegate<TResult> send)
			{
				fId = id;
				fSend = send;
			}

			public string Id
			{
				get { return fId; }
			}

			public bool Perform(out TResult result)
			{
				return fSend(out result);
			}

			public bool RequiresNetwork
			{
				get { return true; }
			}
		}

		#endregion
	}
}
