/*
 * Adds a "Reply All..." menu item to tweets that opens the post form addressed to the users
 * mentioned in that tweet. Init must run before any click, because the click handler resolves the
 * post form and the user info through the stored resolver. Items(IStatus) stores the status on the
 * menu item as a tag, and ReplyAllClick reads it back from the sender. The overloads for text,
 * users, direct messages and pending items return null, so the item only shows up for tweets.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Utilities;

namespace Twaddle.Plugin.Basic.Menu
{
    public class ReplyAllMenuPlugin : IMenuPlugin
    {
        #region IMenuPlugin Members

        public void Init(IDependencyResolver resolver)
        {
            fResolver = resolver;
        }

        public MenuLocation DefaultLocation
        {
            get
            {
                return MenuLocation.Both;
            }
        }

        public ICollection<IMenuItemInfo> Items(string text)
        {
            return null;
        }

        public ICollection<IMenuItemInfo> Items(Interface.Twitter.IStatus status)
        {
            List<IMenuItemInfo> items = new List<IMenuItemInfo>();

            // A new item is made per call, so each menu carries its own status tag and its own
            // click handler.
            TaggedMenuItem     item   = new TaggedMenuItem( "Reply All..." );
            item.Click                += new EventHandler( this.ReplyAllClick );
            // The tag key must match the one ReplyAllClick reads with TypedTag, or the status
            // cannot be found again.
            item.SetTag<IStatus>( kStatus, status );
            items.Add( new MenuItemInfo( MenuCategory.Tweet, item) );

            return items;
        }

        public ICollection<IMenuItemInfo> Items(Interface.Twitter.IUser user)
        {
            return null;
        }

        public ICollection<IMenuItemInfo> Items(Interface.Twitter.IDirectMessage message)
        {
            return null;
        }

        public ICollection<IMenuItemInfo> Items(IPendingTweet pending)
        {
            return null;
        }

        public ICollection<IMenuItemInfo> Items(IPendingDirectMessage pending)
        {
            return null;
        }

        public string Id
        {
            get
            {
                return "Twaddle.Plugin.Basic.Menu.ReplyAllMenuPlugin";
            }
        }

        public string Name
        {
            get
            {
                return "Reply All";
            }
        }

        public string Description
        {
            get
            {
                return "Reply to all users mentioned in a tweet";
            }
        }

        public IPluginConfiguration Configuration(IAppSettings settings)
        {
            return null;
        }

        public UsageAmount Data
        {
            get { return UsageAmount.None; }
        }

        public UsageAmount Memory
        {
            get { return UsageAmount.Low; }
        }

        public UsageAmount CPU
        {
            get { return UsageAmount.Low; }
        }

        public UsageAmount Battery
        {
            get { return UsageAmount.Low; }
        }

        public UsageAmount Storage
        {
            get { return UsageAmount.None; }
        }

        #endregion

        private void ReplyAllClick(Object sender, EventArgs e)
        {
            // The sender is expected to be the TaggedMenuItem built in Items(IStatus), since only
            // that item carries the status tag.
            TaggedMenuItem  item    = sender as TaggedMenuItem;
            IStatus         status  = item.TypedTag<IStatus>( kStatus );
            IPostForm       form    = fResolver.Resolve<IPostForm>();
            // The form is opened as a reply to the status, with its text built by
            // Status.MentionedUsers from the current user's info and the status itself.
            form.Show( status, Status.MentionedUsers( fResolver.Resolve<IUserInfo>(), status, true, "@", " " ) );
        }

        /// <summary>
        /// The key under which the status is stored on the menu item and later fetched from it.
        /// </summary>
        private const string    kStatus = "Status";
        /// <summary>
        /// Set by Init and used only in ReplyAllClick; it is null until Init has been called.
        /// </summary>
        private IDependencyResolver fResolver;
    }
}
