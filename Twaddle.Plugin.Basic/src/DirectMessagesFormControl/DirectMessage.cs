/*
 * Shows direct messages in two overlapping lists, received and sent, and keeps exactly one of them
 * visible through the Sent and Received menu items and fCurrentControl. Messages from the event
 * source, from preload and from the initial setters go through the base TimeLineUpdate into the
 * matching list. Outgoing messages first appear as pending rows at the top of the sent list and
 * are tracked in fPendingItem. Pending events update, fail, cancel or replace those rows, and each
 * such handler moves itself onto the UI thread with Invoke before it touches a list.
 * fCurrentControl decides the refresh task, the soft-key menu, the display name, the focus and the
 * periodic redraw behaviour, which pulses pending rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Utilities;
using Twaddle.Common.UI;
using Twaddle.Common;
using Twaddle.Common.Repository;

namespace Twaddle.Plugin.Basic.DirectMessagesFormControl
{
	public class DirectMessage: BaseTwaddleFormControl<IDirectMessage>, IFormControl
	{
		private const int kRedrawInterval = 100;
		/// <summary>
		/// Milliseconds. It is the floor for the pending timer interval and the periodic update
		/// interval used while the sent view shows pending rows.
		/// </summary>
		private const int kMinimumItemQueueInterval = 100;
		private const int kSendThreshold = 200;
		/// <summary>
		/// Upper bound passed to Pulse. The step flips direction only after it passes a bound, so
		/// it actually runs from -1 to 6.
		/// </summary>
		private const int kMaxRedrawPulse = 5;
		
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Both lists are docked to fill the control and share the same area, so visibility and
		/// z-order decide which one is seen.
		/// </summary>
		private StatusListBox fReceivedDMs;
		private StatusListBox fSentDMs;

		/// <summary>
		/// Both items are returned in the soft-key menu on every call, and their Checked flags
		/// mirror the visible list.
		/// </summary>
		private MenuItem fMenuSent;
		private MenuItem fMenuReceived;

		/// <summary>
		/// Always either fReceivedDMs or fSentDMs, and it is compared by reference throughout.
		/// </summary>
		private IStatusListControl fCurrentControl;
		private ICache<long, IStatus> fStatusCache;
		private ICache<long, IUser> fUserCache;
		/// <summary>
		/// Rows carry only a message id in their tag, and this cache turns that key back into the
		/// message in FirstItemInList and DataForItem.
		/// </summary>
		private ICache<long, IDirectMessage> fDirectMessageCache;
		
		/// <summary>
		/// Pending rows currently in fSentDMs. Created rows are added here, sent or cancelled ones
		/// are removed, and failed ones stay, so FirstItemInList can skip this many rows at the top
		/// of the sent list.
		/// </summary>
		private List<PendingStatusListControlItem> fPendingItem;
		/// <summary>
		/// Only UpdatePendingTimer enables it and sets its interval.
		/// </summary>
		private System.Windows.Forms.Timer fPending;
		
		/// <summary>
		/// Current pulse brightness step and its direction (+1 or -1), advanced on each periodic
		/// redraw in the sent view.
		/// </summary>
		private int fRedrawPulseStep;
		private int fRedrawPulseOffset;

		/// <summary>
		/// fSentDMs is added to Controls first, so it starts in front in z-order, which is why the
		/// constructor brings fReceivedDMs to the front.
		/// </summary>
		private void InitializeComponent()
		{
			this.fSentDMs = new StatusListBox();
			this.fReceivedDMs = new StatusListBox();
			this.SuspendLayout();
			// 
			// fSentDMs
			// 
			this.fSentDMs.BackColor = System.Drawing.SystemColors.ControlLight;
			this.fSentDMs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.fSentDMs.Location = new System.Drawing.Point(0, 0);
			this.fSentDMs.Name = "ucSentDMs";
			this.fSentDMs.Size = new System.Drawing.Size(240, 268);
			this.fSentDMs.TabIndex = 1;
			// 
			// fReceivedDMs
			// 
			this.fReceivedDMs.BackColor = System.Drawing.SystemColors.ControlLight;
			this.fReceivedDMs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.fReceivedDMs.Location = new System.Drawing.Point(0, 0);
			this.fReceivedDMs.Name = "ucReceivedDMs";
			this.fReceivedDMs.Size = new System.Drawing.Size(240, 268);
			this.fReceivedDMs.TabIndex = 0;
			// 
			// DirectMessage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.Controls.Add(this.fSentDMs);
			this.Controls.Add(this.fReceivedDMs);
			this.Name = "DirectMessage";
			this.Size = new System.Drawing.Size(240, 268);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Resolves caches, builds the lists, sets the received view, then wires list, settings,
		/// host and event-source handlers; event handlers may arrive on non-UI threads.
		/// </summary>
		public DirectMessage(Twaddle.Interface.IDependencyResolver resolver) : base(resolver)
		{
			fMenuSent = new MenuItem();
			fMenuReceived = new MenuItem();
        	fStatusCache = Resolver.Resolve<ICache<long, IStatus>>();
        	fUserCache = Resolver.Resolve<ICache<long, IUser>>();
        	fDirectMessageCache = Resolver.Resolve<ICache<long, IDirectMessage>>();

			// Must run before the lines below, which use fReceivedDMs and fSentDMs that it
			// creates.
			InitializeComponent();
			
			// The received list is the starting view; menu checks, visibility, the list in front
			// and fCurrentControl are kept in step here and in SwitchView.
			fCurrentControl = fReceivedDMs;
      fReceivedDMs.Visible = true;
      fSentDMs.Visible = false;
      fReceivedDMs.BringToFront();
      
			fMenuSent.Text = "Sent";
			fMenuSent.Enabled = true;
			fMenuSent.Checked = false;
			fMenuSent.Click += new System.EventHandler(fMenuSent_Click);

			fMenuReceived.Text = "Received";
			fMenuReceived.Checked = true;
			fMenuReceived.Click += new System.EventHandler(fMenuReceived_Click);
			
			fPendingItem = new List<PendingStatusListControlItem>();
			fPending = new System.Windows.Forms.Timer();
			// Left disabled until UpdatePendingTimer finds a queued row.
			fPending.Enabled = false;
			fPending.Tick += new EventHandler(fPending_Tick);
			
			// The pulse starts at 0 and rises by 1 per sent-view redraw.
			fRedrawPulseStep = 0;
			fRedrawPulseOffset = 1;
			
			// Flick start and finish toggle AllowPeriodicRedraw so periodic redraws pause while
			// either list is scrolling by flick.
			fReceivedDMs.FlickStarted += new IStatusListControlHandler.FlickStartedHandler(ucReceivedDMs_FlickStarted);
			fReceivedDMs.FlickFinished += new IStatusListControlHandler.FlickFinishedHandler(ucReceivedDMs_FlickFinished);
			fReceivedDMs.BackgroundResizeHandler = (new NopBackgroundResizeHandler()).BackgroundResizeHandler;

			fSentDMs.FlickStarted += new IStatusListControlHandler.FlickStartedHandler(fSentDMs_FlickStarted);
			fSentDMs.FlickFinished += new IStatusListControlHandler.FlickFinishedHandler(fSentDMs_FlickFinished);
			fSentDMs.BackgroundResizeHandler = (new NopBackgroundResizeHandler()).BackgroundResizeHandler;
			
			AppSettings.SettingsChanged += new AppSettingsHandlers.SettingsChangedHandler(AppSettings_SettingsChanged);
			PeriodicRedraw += new BaseTwaddleFormControl<IDirectMessage>.PeriodicRedrawHandler(DirectMessage_PeriodicRedraw);
			
			Host.ScaleChanged += new GuiScaleInfoHandler.ScaleChangedHandler(Host_ScaleChanged);
			
			fReceivedDMs.MenuCreator = new StatusListControlMenuCreator<IDirectMessage>(MenuLocation.Context, Resolver, this);
			// The sent list wraps the standard creator in MenuCreator so a selected pending row
			// gets the pending-message menu instead.
			fSentDMs.MenuCreator = new MenuCreator(MenuLocation.Context, Resolver, new StatusListControlMenuCreator<IDirectMessage>(MenuLocation.Context, Resolver, this));
			
			// Pending-message events all act on fSentDMs only.
			this.EventSource.ReceivedDirectMessagesRetrieved += new Twaddle.Interface.EventHandlers.ReceivedDirectMessagesRetrievedHandler(ReceivedDirectMessagesRetrieved);
			EventSource.SentDirectMessagesRetrieved += new Twaddle.Interface.EventHandlers.SentDirectMessagesRetrievedHandler(SentDirectMessagesRetrieved);
			EventSource.DirectMessageDeleted += new Twaddle.Interface.EventHandlers.DirectMessageDeletedHandler(DirectMessageDeleted);
			EventSource.AvatarsUpdated += new Twaddle.Interface.EventHandlers.AvatarsUpdatedHandler(AvatarsUpdated);
			EventSource.PendingDirectMessageCancelled += new Twaddle.Interface.EventHandlers.PendingDirectMessageCancelledHandler(PendingDirectMessageCancelled);
			EventSource.PendingDirectMessageCreated += new Twaddle.Interface.EventHandlers.PendingDirectMessageCreatedHandler(PendingDirectMessageCreated);
			EventSource.PendingDirectMessageFailed += new Twaddle.Interface.EventHandlers.PendingDirectMessageFailedHandler(PendingDirectMessageFailed);
			EventSource.PendingDirectMessageSent += new Twaddle.Interface.EventHandlers.PendingDirectMessageSentHandler(PendingDirectMessageSent);
			EventSource.PendingDirectMessageUpdated += new Twaddle.Interface.EventHandlers.PendingDirectMessageUpdatedHandler(PendingDirectMessageUpdated);
		}
		
		public void SetInitialReceivedDirectMessages(List<IDirectMessage> messages)
		{
				TimeLineUpdate(fReceivedDMs, messages);
		}
		
		public void SetInitialSentDirectMessages(List<IDirectMessage> messages)
		{
				TimeLineUpdate(fSentDMs, messages);
		}
		
		private void SentDirectMessagesRetrieved(IPlugin source, IList<IDirectMessage> messages)
		{
  			TimeLineUpdate(fSentDMs, messages);
		}
		
		private void ReceivedDirectMessagesRetrieved(IPlugin source, IList<IDirectMessage> messages)
		{
  			TimeLineUpdate(fReceivedDMs, messages);
		}
		
		/// <summary>
		/// Deletes the message from the local repository, then removes its row from the sent list.
		/// </summary>
		private void DirectMessageDeleted(IPlugin source, IDirectMessage message)
		{
			RepositoryFactory.DirectMessageRepository(Resolver.Resolve<IDatabaseFactory>()).DeleteMessage(message.Id);
			RemoveItemFromTimeLine(fSentDMs, message);
		}
		
		/// <summary>
		/// Applies new status and content to each matching pending row. Messages with no tracked
		/// row are skipped, and a single redraw follows the loop.
		/// </summary>
		private void PendingDirectMessageUpdated(IPlugin source, IList<IPendingDirectMessage> messages)
		{
			/* It's important that this function runs in the same thread as the user interface */
			if (fSentDMs.InvokeRequired)
			{
				// Invoke blocks until the UI thread re-runs this method, where InvokeRequired is
				// false.
				fSentDMs.Invoke(new AnonymousDelegate(delegate() { PendingDirectMessageUpdated(source, messages); }));
				return;
			}
			
			foreach (IPendingDirectMessage cur in messages)
			{
				PendingStatusListControlItemFinder finder = new PendingStatusListControlItemFinder(cur.Id);

				PendingStatusListControlItem pending = fPendingItem.Find(finder.MatchTag);
				if (pending != null)
				{
					// Any status not listed leaves the row's state unchanged.
					switch (cur.Status)
					{
						case PendingStatus.Sending:
							pending.Tag.Status = PendingItemInfo.State.Sending;
							break;
						case PendingStatus.Failed:
							pending.Tag.Status = PendingItemInfo.State.Failed;
							break;
						case PendingStatus.Pending:
							pending.Tag.Status = PendingItemInfo.State.Pending;
							break;
						case PendingStatus.Cancelling:
							pending.Tag.Status = PendingItemInfo.State.Cancelling;
							break;
					}
					
					// Both the displayed text and the tag are updated, so the row and later menus
					// see the new content.
					pending.Text = cur.Content;
					pending.Tag.Content = cur.Content;
				}
			}

			fSentDMs.DrawItems();
		}
		
		/// <summary>
		/// Swaps a pending row for the real sent message. Even without a tracked row, the result is
		/// still added to the sent list.
		/// </summary>
		private void PendingDirectMessageSent(IPlugin source, IPendingDirectMessage message, IDirectMessage result)
		{
			/* It's important that this function runs in the same thread as the user interface */
			if (fSentDMs.InvokeRequired)
			{
				fSentDMs.Invoke(new AnonymousDelegate(delegate() { PendingDirectMessageSent(source, message, result); }));
				return;
			}
			
			PendingStatusListControlItemFinder finder = new PendingStatusListControlItemFinder(message.Id);
			
			PendingStatusListControlItem pending = fPendingItem.Find(finder.MatchTag);
			if (pending != null)
			{
				// Dropped from tracking before its row goes, so the count stays equal to the
				// pending rows left at the top of the list.
				fPendingItem.Remove(pending);

				IStatusListControlItem sent = fSentDMs.FindFirst(finder.MatchItem);
				if (sent != null)
				{
					fSentDMs.RemoveItem(sent);
				}
			}
			
			// TimeLineUpdate takes a list, so the single result is wrapped in one.
			List<IDirectMessage> messages = new List<IDirectMessage>(1);
			messages.Add(result);
			TimeLineUpdate(fSentDMs, messages);
		}
		
		/// <summary>
		/// Marks the row Failed and leaves it in the list and in fPendingItem. Failed rows are not
		/// pulsed by the periodic redraw.
		/// </summary>
		private void PendingDirectMessageFailed(IPlugin source, IPendingDirectMessage message)
		{
			/* It's important that this function runs in the same thread as the user interface */
			if (fSentDMs.InvokeRequired)
			{
				fSentDMs.Invoke(new AnonymousDelegate(delegate() { PendingDirectMessageFailed(source, message); }));
				return;
			}
			
			PendingStatusListControlItemFinder finder = new PendingStatusListControlItemFinder(message.Id);
			PendingStatusListControlItem item = fPendingItem.Find(finder.MatchTag);
			if (item != null)
			{
				item.Tag.Status = PendingItemInfo.State.Failed;
				fSentDMs.DrawItems();
			}
		}
		
		/// <summary>
		/// Builds a pending row authored by the current user and puts it at the top of the sent
		/// list.
		/// </summary>
		private void PendingDirectMessageCreated(IPlugin source, IPendingDirectMessage message)
		{
			/* It's important that this function runs in the same thread as the user interface */
			if (fSentDMs.InvokeRequired)
			{
				fSentDMs.Invoke(new AnonymousDelegate(delegate() { PendingDirectMessageCreated(source, message); }));
				return;
			}
			
			List<OverlayIconInfo> attributes = new List<OverlayIconInfo>();
			attributes.Add(Twaddle.Common.Utilities.DirectMessage.SentAttribute());

			IUserInfo self = Resolver.Resolve<IUserInfo>();
			PendingStatusListControlItem item = new PendingStatusListControlItem(fSentDMs, this, Host, self.Id, self.ScreenName, message.Content, message.SendAt);
			// Missing reply ids are stored as -1.
			item.Tag = new PendingItemInfo(message.Id, message.Content, message.SendAt,
								                    message.InReplyToStatusId ?? -1, message.ToUserId, message.InReplyToMessageId ?? -1);
			item.Tag.PendingMessage = message;
			
			// Index 0 puts the row above all others. It is then reflowed, scrolled into view and
			// drawn.
			fSentDMs.AddItem(item, 0);
			fSentDMs.ReflowItems();
			fSentDMs.ScrollToItem(item);
			fSentDMs.DrawItems();

			fPendingItem.Add(item);

			// Switches to the fast redraw interval if the sent view is showing, now that a pending
			// row exists.
			UpdateRedrawTimerInterval();
		}

		/// <summary>
		/// Removes tracking and the list row separately, so a row is still removed when tracking
		/// has none, and the list always reflows and redraws.
		/// </summary>
		private void PendingDirectMessageCancelled(IPlugin source, IPendingDirectMessage cancelledMessage)
		{
			/* It's important that this function runs in the same thread as the user interface */
			if (fSentDMs.InvokeRequired)
			{
				fSentDMs.Invoke(new AnonymousDelegate(delegate() { PendingDirectMessageCancelled(source, cancelledMessage); }));
				return;
			}
			
			
			PendingStatusListControlItemFinder finder = new PendingStatusListControlItemFinder(cancelledMessage.Id);
			
			PendingStatusListControlItem pending = fPendingItem.Find(finder.MatchTag);
			if (pending != null)
			{
				fPendingItem.Remove(pending);
			}

			IStatusListControlItem dm = fSentDMs.FindFirst(finder.MatchItem);
			if (dm != null)
			{
				fSentDMs.RemoveItem(dm);
			}		
			fSentDMs.ReflowItems();
			fSentDMs.DrawItems();
		}

		void ucReceivedDMs_FlickFinished(IStatusListControl sender)
		{
			AllowPeriodicRedraw = true;
		}

		void ucReceivedDMs_FlickStarted(IStatusListControl sender)
		{
			AllowPeriodicRedraw = false;
		}

		void fSentDMs_FlickFinished(IStatusListControl sender)
		{
			AllowPeriodicRedraw = true;
		}

		void fSentDMs_FlickStarted(IStatusListControl sender)
		{
			AllowPeriodicRedraw = false;
		}

		/// <summary>
		/// Marshals onto the UI thread through the received list, then reflows and redraws both
		/// lists.
		/// </summary>
		void AvatarDownloader_AvatarsRetrieved()
		{
			this.fReceivedDMs.Invoke(new AnonymousDelegate(delegate()
			         {
			         	this.fReceivedDMs.ReflowItems();
						this.fReceivedDMs.DrawItems();
						this.fSentDMs.ReflowItems();
						this.fSentDMs.DrawItems();
			         }));
		}
		
		void AppSettings_SettingsChanged(string key, Type type, object oldValue)
		{
		}
		
		/// <summary>
		/// Reflows both lists, including the hidden one, so each has the new scale when shown.
		/// </summary>
		void Host_ScaleChanged(IGuiScaleInfo sender)
		{
			if (fReceivedDMs.InvokeRequired)
			{
				fReceivedDMs.Invoke(new AnonymousDelegate(delegate() { Host_ScaleChanged(sender); }));
				return;
			}
			
			fReceivedDMs.ReflowItems();
			fReceivedDMs.DrawItems();
			
			fSentDMs.ReflowItems();
			fSentDMs.DrawItems();
		}

		void fMenuReceived_Click(object sender, EventArgs e)
		{
			SwitchView(fReceivedDMs);
		}

		void fMenuSent_Click(object sender, EventArgs e)
		{
			SwitchView(fSentDMs);
		}
		
		/// <summary>
		/// In the sent view it advances the pulse and applies it to rows that are Pending, Sending
		/// or Cancelling, then draws the visible list.
		/// </summary>
		void DirectMessage_PeriodicRedraw(Twaddle.Interface.IFormControl control)
		{
			if (fCurrentControl == fSentDMs)
			{
				fRedrawPulseStep += fRedrawPulseOffset;

				// Example: the steps run 1..5, then 6 flips the offset, then 5..0, then -1 flips
				// it back.
				if (fRedrawPulseStep > kMaxRedrawPulse || fRedrawPulseStep < 0)
				{
					fRedrawPulseOffset = -fRedrawPulseOffset;
				}
				
				foreach(PendingStatusListControlItem item in fPendingItem)
				{
					switch(item.Tag.Status)
					{
						case PendingItemInfo.State.Pending:
						case PendingItemInfo.State.Sending:
						case PendingItemInfo.State.Cancelling:
							item.Pulse(fRedrawPulseStep, kMaxRedrawPulse);
							break;
					}
				}
			}
			
			fCurrentControl.DrawItems();
		}
		
		void fPending_Tick(object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// Force-reflows both lists and then draws them, so rows pick up the new avatars.
		/// </summary>
		private void AvatarsUpdated(IPlugin source)
		{
			if (fReceivedDMs.InvokeRequired)
			{
				fReceivedDMs.Invoke(new AnonymousDelegate(delegate() { AvatarsUpdated(source); }));
				return;
			}
			
			fReceivedDMs.ForceReflowItems();
			fSentDMs.ForceReflowItems();
			
			fReceivedDMs.DrawItems();
			fSentDMs.DrawItems();
		}

		private void GeoTagPost(object state)
		{
		}
		
		/// <summary>
		/// The menu checks, visibility, front list and fCurrentControl change together so they stay
		/// in step.
		/// </summary>
		private void SwitchView(StatusListBox view)
		{
				fMenuReceived.Checked = view == fReceivedDMs;
				fReceivedDMs.Visible = fMenuReceived.Checked;
				
				fMenuSent.Checked = view == fSentDMs;
				fSentDMs.Visible = fMenuSent.Checked;
				// In front of the hidden list, as BaseTwaddleFormControl.Activate puts a view.
				view.BringToFront();
				fCurrentControl = view;
				
				// Depends on fCurrentControl, so it must run after the assignment.
				UpdateRedrawTimerInterval();
		}
		
		/// <summary>
		/// Takes the first Pending or Sending row in creation order and sets the interval to the
		/// absolute time to its SendAt, at least 100 ms. For example, 2.5 s ahead gives 2500, and
		/// 30 ms past gives 100.
		/// </summary>
		private void UpdatePendingTimer()
		{
			PendingStatusListControlItem item = fPendingItem.Find(potential => potential.Tag.Status == PendingItemInfo.State.Pending || potential.Tag.Status == PendingItemInfo.State.Sending);
			if (item != null)
			{
				fPending.Interval = (int)Math.Max(Math.Abs(item.Tag.SendAt.Subtract(DateTime.Now).TotalMilliseconds), kMinimumItemQueueInterval);
				fPending.Enabled = true;
			}
			else
			{
				fPending.Enabled = false;
			}
		}
		
		/* IFormControl methods */
		protected override void OnGotFocus(EventArgs e)
		{
			fReceivedDMs.Focus();
			base.OnGotFocus(e);
		}

		
		/// <summary>
		/// The sent view with pending rows redraws every 100 ms for the pulse. Otherwise the base
		/// class chooses the interval.
		/// </summary>
		protected override void UpdateRedrawTimerInterval()
		{
			if (fCurrentControl == fSentDMs && fPendingItem.Count > 0)
			{
				this.PeriodicUpdateInterval = kMinimumItemQueueInterval;
				this.PeriodicUpdateRecalcInterval = 9;
			}
			else
			{
				base.UpdateRedrawTimerInterval();
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			
			base.Dispose(disposing);
		}

		/// <summary>
		/// After base activation, focus goes to whichever list is current.
		/// </summary>
		public override void Activate(bool applicationWide)
		{
			base.Activate(applicationWide);
			
			if (fCurrentControl == fReceivedDMs)
			{
				fReceivedDMs.Focus();
			}
			else
			{
				fSentDMs.Focus();
			}
		}
		
		/// <summary>
		/// Refreshes only the visible view's timeline.
		/// </summary>
		public override Twaddle.Interface.ITask RefreshTask()
		{
			Twaddle.Interface.ITask task = null;
			if (fCurrentControl == fReceivedDMs)
			{
				task = new Twaddle.Plugin.Basic.ReceivedDirectMessagesTask.Task(Resolver);
			}
			else
			{
				task = new Twaddle.Plugin.Basic.SentDirectMessagesTask.Task(Resolver);
			}
			
			return task;
		}

		public override Twaddle.Interface.IPreloadTask PreloadTask()
		{
			return new PreloadTask(Resolver);
		}
		
		/// <summary>
		/// result must be PreloadData or the cast throws. Both lists are filled before the base
		/// completes.
		/// </summary>
		public override void PreloadCompleted(object result)
		{
			PreloadData preload = (PreloadData)result;
			
			TimeLineUpdate(fSentDMs, preload.Sent);
			TimeLineUpdate(fReceivedDMs, preload.Received);
			
			base.PreloadCompleted(result);
		}
		
		/// <summary>
		/// The factory is disposed by using once the image has been created.
		/// </summary>
		public override IDisposableImage Icon
		{
			get {	using (IImageFactory factory = Resolver.Resolve<IImageFactory>())
					{
						return factory.TransparentImage("iconbar\\directmessages.png", PathBase.PluginDirectory);
					}
			}
		}
		
		/// <summary>
		/// The view toggles come first, then a separator and the selected row's commands if there
		/// are any. The sent view wraps the creator so pending rows get their own menu.
		/// </summary>
		public override System.Collections.Generic.ICollection<MenuItem> RightSoftKeyMenuItems()
		{
			List<MenuItem> items = new List<MenuItem>();

			IStatusListControlMenuCreator menu = null;
			
			if (fCurrentControl == fSentDMs)
			{
				menu = new MenuCreator(MenuLocation.SoftKey, Resolver, new StatusListControlMenuCreator<IDirectMessage>(MenuLocation.SoftKey, Resolver, this));
			}
			else
			{
				menu = new StatusListControlMenuCreator<IDirectMessage>(MenuLocation.SoftKey, Resolver, this);
			}

			items.Add(fMenuSent);
			items.Add(fMenuReceived);
			
			ICollection<MenuItem> sub = menu.Generate(fCurrentControl, fCurrentControl.SelectedItem);
			if (sub != null && sub.Count > 0)
			{
				MenuItem separator = new MenuItem();
				separator.Text = "-";
				items.Add(separator);
				items.AddRange(sub);
			}
			
			return items;
		}
		
		public override string DisplayName
		{
			get { return (fCurrentControl != fReceivedDMs) ? "Sent DMs" : "Received DMs"; }
		}
		
		/// <summary>
		/// Timeline items are keyed by message id.
		/// </summary>
		protected override long IdForItem(Twaddle.Interface.Twitter.IDirectMessage item)
		{
			return item.Id;
		}
		
		protected override DateTime TimeStampForItem(IDirectMessage item)
		{
			return item.CreatedAt;
		}
		
		/// <summary>
		/// Returns null when the sender or recipient is missing. The avatar user is the other party
		/// (the sender when received, the recipient when sent), while the shown name is always the
		/// sender's.
		/// </summary>
		protected override StatusListControlItem CreateItem(IStatusListControl target, IDirectMessage dm)
		{
			StatusListControlItem item = null;
			
			IUser sender = dm.Sender;
			IUser recipient = dm.Recipient;
			if (sender != null && recipient != null)
			{
				bool inbound = target == fReceivedDMs;
				long userId = inbound ? sender.Id : recipient.Id;

				item = new StatusListControlItem(target as IFontRepository, this, Host, userId, Twaddle.Common.Utilities.Text.ReplaceHTMLEntities(sender.ScreenName), Twaddle.Common.Utilities.Text.ReplaceHTMLEntities(dm.Text), dm.CreatedAt, Twaddle.Common.Utilities.DirectMessage.DetermineAttributes(dm, inbound));
				// The tag key is the message id, which DataForItem and FirstItemInList use to look
				// the message up in fDirectMessageCache.
				item.Tag = new StatusListControlItemInfo(dm.Id, dm.CreatedAt);
			}
			
			return item;
		}
		
		protected override Twaddle.Interface.Twitter.IDirectMessage FirstItemInList()
		{
			IDirectMessage first = null;
			// Pending items are inserted at index 0 of the sent list, so there the first real
			// message sits after them; the received list holds no pending items.
			int pending = fCurrentControl == fSentDMs ? fPendingItem.Count : 0;
			if (fCurrentControl.CountItems() > pending)
			{
				StatusListControlItem item = fCurrentControl.ItemAt(pending) as StatusListControlItem;
				if (item != null)
				{
					first = fDirectMessageCache.Fetch(item.Tag.Key);
				}
			}

			return first;
		}
		
		/// <summary>
		/// Returns null for rows that are not StatusListControlItem and for ids missing from the
		/// cache.
		/// </summary>
		public override Twaddle.Interface.Twitter.IDirectMessage DataForItem(IStatusListControl control, IStatusListControlItem item)
		{
			IDirectMessage dm = null;
		
			StatusListControlItem statusItem = item as StatusListControlItem;
			if (statusItem != null)
			{
				dm = fDirectMessageCache.Fetch(statusItem.Tag.Key);
			}
			
			return dm;
		}
		
		/// <summary>
		/// Base-class list operations act on whichever list is visible.
		/// </summary>
		protected override Twaddle.Common.UI.IStatusListControl StatusListControl
		{
			get { return fCurrentControl; }
		}
		
		/// <summary>
		/// Decorator that sends pending rows to IMenuItemFactory and all other rows to the inner
		/// creator.
		/// </summary>
		class MenuCreator: IStatusListControlMenuCreator
		{
			private MenuLocation fLocation;
			private IDependencyResolver fResolver;
			private IStatusListControlMenuCreator fInner;
			
			public MenuCreator(MenuLocation location, IDependencyResolver resolver, IStatusListControlMenuCreator inner)
			{
				fLocation = location;
				fResolver = resolver;
				fInner = inner;
			}
			
			public ICollection<MenuItem> Generate(IStatusListControl parent, IStatusListControlItem item)
			{
				ICollection<MenuItem> menu = null;

				PendingStatusListControlItem pending = item as PendingStatusListControlItem;
				if (pending != null)
				{
					// The menu is built from the pending message itself, not from a cached direct
					// message.
					menu = fResolver.Resolve<IMenuItemFactory>().Items(fLocation, pending.Tag.PendingMessage);
				}
				else
				{
					menu = fInner.Generate(parent, item);
				}

				return menu;
			}
		}
	}
}
