/*
 * Hosts a compose control for sending a direct message, which shows the one status or direct
 * message being answered above the text box. Init sets it up either from explicit reply targets or
 * from a saved pending message, whose ids are looked up in the resolver's caches. Both paths go
 * through InternalInit, which builds a single list item and picks a menu creator. The nested menu
 * creator later maps the item's tag key back through the matching cache to build its context menu,
 * and Submitted copies the typed text into the pending message.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Twaddle.Common.UI;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Utilities;

namespace Twaddle.UI.Controls
{
	public class DirectMessageControlWrapper : BaseUpdateControl, ISendMessageFormControl
	{
		/// <summary>
		/// Builds context menu items for the quoted item. fIsStatus decides whether the tag key is
		/// looked up in the status cache or the direct message cache, so it must match the kind of
		/// object whose id went into the tag.
		/// </summary>
		private class DirectMessageMenuCreator : IStatusListControlMenuCreator
		{
			private IDependencyResolver fResolver;
			private MenuLocation fLocation;
			private bool fIsStatus;
			
			public DirectMessageMenuCreator(IDependencyResolver resolver, MenuLocation location, bool isStatus)
			{
				fResolver = resolver;
				fLocation = location;
				fIsStatus = isStatus;
			}
			
			public ICollection<MenuItem> Generate(IStatusListControl parent, IStatusListControlItem item)
			{
				ICollection<MenuItem> items = null;

				if (fIsStatus)
				{
					items = GetStatusItems(parent, item);
				} else {
					items = GetMessageItems(parent, item);
				}

				return items;
			}

			private ICollection<MenuItem> GetStatusItems(IStatusListControl parent, IStatusListControlItem item)
			{	
				// Relies on InternalInit having built a StatusListControlItem whose Tag holds the
				// id of the quoted status.
				StatusListControlItem statusItem = item as StatusListControlItem;
				IStatus status = fResolver.Resolve<ICache<long, IStatus>>().Fetch(statusItem.Tag.Key);
				return fResolver.Resolve<IMenuItemFactory>().Items(fLocation, status);            
			}

			private ICollection<MenuItem> GetMessageItems(IStatusListControl parent, IStatusListControlItem item)
			{	
				// Same lookup as for statuses, but the key goes to the direct message cache and
				// the message is passed to the menu item factory.
				StatusListControlItem statusItem = item as StatusListControlItem;
				IDirectMessage message = fResolver.Resolve<ICache<long, IDirectMessage>>().Fetch(statusItem.Tag.Key);
				return fResolver.Resolve<IMenuItemFactory>().Items(fLocation, message);            
			}
		}
		
		public DirectMessageControlWrapper(IDependencyResolver resolver)
			: base(resolver)
		{
		}

		/// <summary>
		/// Returns the wrapper itself, so the host places this very control in its form.
		/// </summary>
		public Control DirectMessageFormControl
		{
			get { return this; }
		}
		public string DisplayName
		{
			get { return "Message"; }
		}
		public ICollection<MenuItem> RightSoftKeyMenuItems()
		{
			return new List<MenuItem>();
		}
		public IDisposableImage Icon
		{
			get
			{
				using(IImageFactory factory = this.Resolver.Resolve<IImageFactory>())
				{	return factory.TransparentImage(@"IconBar\post.png", PathBase.ApplicationWorkingDirectory);	}
			}
		}
		
		public void Init(IUser user, IStatus replyStatus, IDirectMessage replyMessage)
		{
			InternalInit(string.Empty, user, replyStatus, replyMessage);
		}

		public void Init(IPendingDirectMessage pending)
		{
			// The recipient comes from the user cache by ToUserId. Either reply id may be absent,
			// and the matching object then stays null so that InternalInit takes the other branch.
			IUser user = Resolver.Resolve<ICache<long, IUser>>().Fetch(pending.ToUserId);
			IStatus status = null;
			IDirectMessage message = null;
			if (pending.InReplyToStatusId != null)
				status = Resolver.Resolve<ICache<long, IStatus>>().Fetch(pending.InReplyToStatusId.Value);
			
			if (pending.InReplyToMessageId != null)
				message = Resolver.Resolve<ICache<long, IDirectMessage>>().Fetch(pending.InReplyToMessageId.Value);

			InternalInit(pending.Content, user, status, message);
		}

		public void Activated()
		{
			// Puts keyboard focus in the text box each time the control is activated.
			txtContent.Focus();
		}

		public void Deactivated()
		{
		}

		public void Submitted(IPendingDirectMessage pending)
		{
			// Only the text is written back; the pending message's recipient and reply ids are
			// left as they were.
			pending.Content = txtContent.Text;
		}
		
		/// <summary>
		/// Precondition: user must be non-null, and at least one of replyStatus and replyMessage
		/// must be non-null. When both are given, the status wins and the message is ignored.
		/// </summary>
		private void InternalInit(string initialContent, IUser user, IStatus replyStatus, IDirectMessage replyMessage)
		{
			StatusListControlItem item;
				
			if (replyStatus != null)
			{
				string replyText = Status.Text(replyStatus);
				// The quoted status text has HTML entities replaced before it is shown, and the
				// item uses the status's own creation time and attributes.
				item = new StatusListControlItem(this, this, this, user.Id, user.ScreenName, Common.Utilities.Text.ReplaceHTMLEntities(replyText), replyStatus.CreatedAt, Status.DetermineAttributes(replyStatus));
				// The tag keeps the status id, which the menu creator later passes to the status
				// cache.
				item.Tag = new StatusListControlItemInfo(replyStatus.Id, replyStatus.CreatedAt);
				MenuCreator = new DirectMessageMenuCreator(Resolver, MenuLocation.Context, true);
			} else {
				item = new StatusListControlItem(this, this, this, user.Id, user.ScreenName, Common.Utilities.Text.ReplaceHTMLEntities(replyMessage.Text), replyMessage.CreatedAt, DirectMessage.DetermineAttributes(replyMessage, true));
				item.Tag = new StatusListControlItemInfo(replyMessage.Id, replyMessage.CreatedAt);
				// MenuLocation.Context is used for both branches. The false flag makes the menu
				// resolve the key as a direct message.
				MenuCreator = new DirectMessageMenuCreator(Resolver, MenuLocation.Context, false);
			}
			
			// Hands the starting text and a one-item list to the base control's Init.
			Init(initialContent, new IStatusListControlItem[]{item});		            						
		}
	}
}
