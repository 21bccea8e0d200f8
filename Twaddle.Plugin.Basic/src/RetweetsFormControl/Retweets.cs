/*
 * Shows the retweets-to-me timeline in a single status list box and keeps it current. Statuses
 * arrive by three routes: the preload result, SetInitialRetweets and the server's
 * RetweetsToMeRetrieved event. All three go through the base class's TimeLineUpdate, which relies
 * on the CreateItem, IdForItem and TimeStampForItem overrides. List items keep only the status id
 * in their Tag; the full status is fetched again from the shared status cache when replying or
 * when the base asks for an item's data. Handlers for settings, scale and server events are
 * removed again in Dispose, and those that check InvokeRequired move their work onto the list's
 * thread first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Twaddle.Common.UI;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.RetweetsFormControl
{
	/// <summary>
	/// Visual component of the retweets panel
	/// </summary>
	/// <remarks>As simple as possible to enable the design time tools to be used</remarks>
	public class Retweets : BaseTwaddleFormControl<IStatus>, IFormControl
	{
		private const int kRedrawInterval = 100;
		private const int kMinimumItemQueueInterval = 100;
		private const int kSendThreshold = 200;
		private const int kMaxRedrawPulse = 5;

		private MenuItem fMenuReceived;
		private MenuItem fMenuReply;

		/// <summary>
		/// The list currently on view; focus, redraws, the refresh task, the reply menu item and
		/// the display name all follow it.
		/// </summary>
		private IStatusListControl fCurrentControl;
		/// <summary>
		/// List items carry only a status id; this cache turns that id back into the full IStatus.
		/// </summary>
		private ICache<long, IStatus> fStatusCache;
		private ICache<long, IUser> fUserCache;

		private System.ComponentModel.IContainer components;
		private StatusListBox ucRetweetsToMe;

		public Retweets(IDependencyResolver resolver)
			: base(resolver)
		{
			// avoid IDE TODO's
			fMenuReceived = new MenuItem();
			fMenuReply = new MenuItem();

			fStatusCache = Resolver.Resolve<ICache<long, IStatus>>();
			fUserCache = Resolver.Resolve<ICache<long, IUser>>();

			// Must run before the lines below, because it creates ucRetweetsToMe; using the field
			// earlier would throw NullReferenceException.
			InitializeComponent();

			// configure status lists
			fCurrentControl = ucRetweetsToMe;
			ucRetweetsToMe.Visible = true;
			ucRetweetsToMe.SelectedItemChanged += new IStatusListControlHandler.SelectedItemChangedHandler(ucRetweetsToMe_SelectedItemChanged);
			// AllowPeriodicRedraw is switched off from FlickStarted until FlickFinished, so
			// periodic redraws are held back for the length of a flick.
			ucRetweetsToMe.FlickStarted += new IStatusListControlHandler.FlickStartedHandler(ucRetweetsToMe_FlickStarted);
			ucRetweetsToMe.FlickFinished += new IStatusListControlHandler.FlickFinishedHandler(ucRetweetsToMe_FlickFinished);
			ucRetweetsToMe.BackgroundResizeHandler = new NopBackgroundResizeHandler().BackgroundResizeHandler;

			// hook into settings changes
			AppSettings.SettingsChanged += new AppSettingsHandlers.SettingsChangedHandler(AppSettings_SettingsChanged);

			// hook into my own events
			PeriodicRedraw += new PeriodicRedrawHandler(OnPeriodicRedraw);
			Host.ScaleChanged += new GuiScaleInfoHandler.ScaleChangedHandler(Host_ScaleChanged);

			// configure the status list menus
			ucRetweetsToMe.MenuCreator = new StatusListControlMenuCreator<IStatus>(MenuLocation.Context, Resolver, this);

			// hook into events from the server
			EventSource.AvatarsUpdated += new EventHandlers.AvatarsUpdatedHandler(AvatarsUpdated);
			// The settings, scale, avatar and retweet subscriptions made here are removed in
			// Dispose by passing equal delegates.
			EventSource.RetweetsToMeRetrieved += new EventHandlers.RetweetsToMeRetrievedHandler(RetweetsToMeRetrieved);
		}

		/// <summary>
		/// Loads statuses already in hand through the same TimeLineUpdate path that server updates
		/// use.
		/// </summary>
		public void SetInitialRetweets(List<IStatus> retweets)
		{
			TimeLineUpdate(ucRetweetsToMe, retweets);
		}

		void RetweetsToMeRetrieved(IPlugin source, IList<IStatus> retweets)
		{
			TimeLineUpdate(ucRetweetsToMe, retweets);
		}

		#region Private methods

		void ucRetweetsToMe_SelectedItemChanged(IStatusListControl sender, IStatusListControlItem selection)
		{
			SetReplyMenuItem();
		}

		void ucRetweetsToMe_FlickFinished(IStatusListControl sender)
		{
			AllowPeriodicRedraw = true;
		}

		void ucRetweetsToMe_FlickStarted(IStatusListControl sender)
		{
			AllowPeriodicRedraw = false;
		}

		void fReply_Click(object sender, EventArgs e)
		{
			IStatus replyTo = null;
			// With no selection, or a selection that isn't a StatusListControlItem, replyTo stays
			// null and is passed on as null to the post form.
			StatusListControlItem selected = ucRetweetsToMe.SelectedItem as StatusListControlItem;
			if(selected != null)
			{
				replyTo = fStatusCache.Fetch(selected.Tag.Key);
			}

			Resolver.Resolve<IPostForm>().Show(replyTo);
		}

		void AppSettings_SettingsChanged(string key, Type type, object oldValue)
		{
		}

		void Host_ScaleChanged(IGuiScaleInfo sender)
		{
			// When raised off the list's thread, the handler re-invokes itself on that thread and
			// returns, so ReflowItems and DrawItems below run only on the list's thread.
			if(ucRetweetsToMe.InvokeRequired)
			{
				ucRetweetsToMe.Invoke(new AnonymousDelegate(
					delegate
					{
						Host_ScaleChanged(sender);
					}));
				return;
			}

			// Layout is recomputed before drawing, so the redraw uses the new scale.
			ucRetweetsToMe.ReflowItems();
			ucRetweetsToMe.DrawItems();
		}

		void fMenuReceived_Click(object sender, EventArgs e)
		{
			SwitchView(ucRetweetsToMe);
		}

		void OnPeriodicRedraw(IFormControl control)
		{
			fCurrentControl.DrawItems();
		}

		void AvatarsUpdated(IPlugin source)
		{
			// Same thread marshalling as Host_ScaleChanged.
			if(ucRetweetsToMe.InvokeRequired)
			{
				ucRetweetsToMe.Invoke(new AnonymousDelegate(
					delegate
					{
						AvatarsUpdated(source);
					}));
				return;
			}
			ucRetweetsToMe.ForceReflowItems();
			ucRetweetsToMe.DrawItems();
		}


		private void SwitchView(StatusListBox view)
		{
			// Checked is derived from the view and then drives visibility, so the menu tick and
			// the visible list always agree.
			fMenuReceived.Checked = view == ucRetweetsToMe;
			ucRetweetsToMe.Visible = fMenuReceived.Checked;
			
			fCurrentControl = view;
			// fCurrentControl must be updated before SetReplyMenuItem, which decides from it.
			UpdateRedrawTimerInterval();
			SetReplyMenuItem();
		}

		private void SetReplyMenuItem()
		{
			if(fCurrentControl == ucRetweetsToMe)
			{
				// Reply is enabled only when the selection is a StatusListControlItem, the type
				// whose Tag carries the status id that fReply_Click looks up.
				fMenuReply.Enabled = ucRetweetsToMe.SelectedItem as StatusListControlItem != null;
				return;
			}
			fMenuReply.Enabled = false;
		}
		#endregion

		#region Overrides

		protected override void OnGotFocus(EventArgs e)
		{
			// Focus is handed on to the inner list so that it receives key input.
			ucRetweetsToMe.Focus();
			base.OnGotFocus(e);
		}

		public override void Activate(bool applicationWide)
		{
			base.Activate(applicationWide);
			if(fCurrentControl == ucRetweetsToMe)
			{
				ucRetweetsToMe.Focus();
			}
		}

		public override ITask RefreshTask()
		{
			ITask task = null;
			// A new task is built on each call when the retweets list is current; otherwise null
			// is returned.
			if(fCurrentControl == ucRetweetsToMe)
			{
				task = new RetweetsToMeTask.Task(Resolver);
			}

			return task;
		}

		public override IPreloadTask PreloadTask()
		{
			return new PreloadTask(Resolver);
		}

		public override void PreloadCompleted(object result)
		{
			// The cast expects the result to be the PreloadData produced by the PreloadTask above;
			// any other type throws InvalidCastException.
			PreloadData preloadData = (PreloadData)result;

			TimeLineUpdate(ucRetweetsToMe, preloadData.RetweetsToMe);

			// The list is filled before the base class's preload handling runs.
			base.PreloadCompleted(result);

		}

		public override IDisposableImage Icon
		{
			get
			{
				// Each read loads a new image from the plugin directory; the factory is disposed
				// as soon as the image is made.
				using (IImageFactory imageFactory = Resolver.Resolve<IImageFactory>())
				{
					return imageFactory.TransparentImage(@"iconbar\retweets.png", PathBase.PluginDirectory);
				}
			}
		}

		public override string DisplayName
		{
			get
			{
				if(fCurrentControl != ucRetweetsToMe)
				{
					return "Sent DMs";
				}
				return "Retweets to me";
			}
		}

		protected override long IdForItem(IStatus item)
		{
			return item.Id;
		}

		protected override DateTime TimeStampForItem(IStatus item)
		{
			return item.CreatedAt;
		}

		protected override StatusListControlItem CreateItem(IStatusListControl target, IStatus status)
		{
			StatusListControlItem result = null;

			IUser user = status.User;
			// A status without a user produces null instead of a list item.
			if(user != null)
			{
				result = new StatusListControlItem(ucRetweetsToMe, this, Host,
					user.Id,
					Common.Utilities.Text.ReplaceHTMLEntities(user.ScreenName),
					Common.Utilities.Status.Text(status),
					status.CreatedAt,
					Common.Utilities.Status.DetermineAttributes(status));
				// This Tag is what fReply_Click, FirstItemInList and DataForItem later hand to the
				// status cache.
				result.Tag = new StatusListControlItemInfo(status.Id, status.CreatedAt);
			}
			return result;
		}

		protected override IStatus FirstItemInList()
		{
			IStatus result = null;
			// Reads the status behind the item at index 0; an empty list gives null.
			if(ucRetweetsToMe.CountItems() > 0)
			{
				result = fStatusCache.Fetch((ucRetweetsToMe.ItemAt(0) as StatusListControlItem).Tag.Key);
			}
			return result;
		}

		public override IStatus DataForItem(IStatusListControl control, IStatusListControlItem item)
		{
			IStatus result = null;
			StatusListControlItem statusItem = item as StatusListControlItem;
			if(statusItem != null)
			{
				// Items that aren't StatusListControlItem give null without a cache lookup.
				result = fStatusCache.Fetch(statusItem.Tag.Key);
			}

			return result;
		}

		#region IFormControl Members

		protected override IStatusListControl StatusListControl
		{
			get { return ucRetweetsToMe; }
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			if(disposing)
			{
				// The settings, the host and the server's events outlive the control.
				AppSettings.SettingsChanged -= new AppSettingsHandlers.SettingsChangedHandler(AppSettings_SettingsChanged);
				Host.ScaleChanged -= new GuiScaleInfoHandler.ScaleChangedHandler(Host_ScaleChanged);
				EventSource.AvatarsUpdated -= new EventHandlers.AvatarsUpdatedHandler(AvatarsUpdated);
				EventSource.RetweetsToMeRetrieved -= new EventHandlers.RetweetsToMeRetrievedHandler(RetweetsToMeRetrieved);
			}
			// The base class is disposed last, after this control's own subscriptions are gone.
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.ucRetweetsToMe = new StatusListBox();
			this.SuspendLayout();
			// 
			// ucRetweetsToMe
			// 
			this.ucRetweetsToMe.BackColor = System.Drawing.SystemColors.ControlLight;
			this.ucRetweetsToMe.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ucRetweetsToMe.Location = new System.Drawing.Point(0, 0);
			this.ucRetweetsToMe.Name = "ucRetweetsToMe";
			this.ucRetweetsToMe.Size = new System.Drawing.Size(240, 268);
			this.ucRetweetsToMe.TabIndex = 0;
			// 
			// Retweets
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.Controls.Add(this.ucRetweetsToMe);
			this.Name = "Retweets";
			this.Size = new System.Drawing.Size(240, 268);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
