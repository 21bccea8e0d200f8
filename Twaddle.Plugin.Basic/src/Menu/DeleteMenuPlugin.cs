/*
 * Adds a "Delete" item to the context menu for the signed-in user's own tweets and own sent Direct
 * Messages. Init must run first, as every other method resolves services through the stored
 * resolver. Each menu item carries the item's id in a tag. On click, that id is read back and a
 * destroy command is queued. Once the queue reports success, the returned status or message is
 * passed to the event sink so the display can drop it. The overloads for plain text, users and
 * pending items always return null, so they add no entries.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Plugin.Basic.Menu;
using Twaddle.Common.Twitter.Types;
using Twaddle.Plugin.Basic.Menu.Commands;
using Twaddle.Common.Utilities;

namespace Twaddle.Plugin.Basic.Menu
{
    public class DeleteMenuPlugin : IMenuPlugin
    {
        #region Private Fields
        private const string kStatusTag         = "Status";
        private const string kMessageTag        = "Message";
        private IDependencyResolver fResolver;

        #endregion

        #region IMenuPlugin Members

        public MenuLocation DefaultLocation
        {
            get { return MenuLocation.Context; }
        }

        public void Init(IDependencyResolver resolver)
        {
            fResolver = resolver;
        }

        public ICollection<IMenuItemInfo> Items(string text)
        {
            return null;
        }

        /// <summary>
        /// Returns null, not an empty list, when the status has no user or was written by someone
        /// else.
        /// </summary>
        public ICollection<IMenuItemInfo> Items(IStatus status)
        {
            ICollection<IMenuItemInfo> items = null;

            if (status.User != null)
            {
                IUserInfo userInfo = fResolver.Resolve<IUserInfo>();

                if (status.User.Id == userInfo.Id)
                {
                    items = new List<IMenuItemInfo>();
                    TaggedMenuItem item = new TaggedMenuItem("Delete");
                    // The status id is stored under the tag name so DeleteStatusClicked can read
                    // it back as a long.
                    item.SetTag(kStatusTag, status.Id);
                    // Each call builds a new item and subscribes a fresh handler, so no handler is
                    // shared between menu items.
                    item.Click += DeleteStatusClicked;
                    items.Add(new MenuItemInfo(MenuCategory.Tweet, item));
                }
            }

            return items;
        }

        public ICollection<IMenuItemInfo> Items(IUser user)
        {
            return null;
        }

        /// <summary>
        /// Only messages whose sender is the signed-in user get an item, and other messages give
        /// null. Sender is read without a null check, unlike status.User above.
        /// </summary>
        public ICollection<IMenuItemInfo> Items(IDirectMessage message)
        {
            ICollection<IMenuItemInfo> items = null;
            IUserInfo userInfo = fResolver.Resolve<IUserInfo>();
            if (message.Sender.Id == userInfo.Id)
            {
                items = new List<IMenuItemInfo>();
                TaggedMenuItem item = new TaggedMenuItem("Delete");
                item.SetTag(kMessageTag, message.Id);
                item.Click += DeleteMessageClicked;
                items.Add(new MenuItemInfo(MenuCategory.Messaging, item));
            }

            return items;
        }

        public ICollection<IMenuItemInfo> Items(IPendingTweet pending)
        {
            return null;
        }

        public ICollection<IMenuItemInfo> Items(IPendingDirectMessage pending)
        {
            return null;
        }

        #endregion

        #region IPlugin Members

        public string Id
        {
            get { return "Twaddle.Plugin.Basic.Menu.DeleteMenuPlugin"; }
        }

        public string Name
        {
            get { return "Delete sent items"; }
        }

        public string Description
        {
            get { return "Allows deleting of your tweets and Direct Messages"; }
        }

        public IPluginConfiguration Configuration(IAppSettings settings)
        {
            return null;
        }

        public UsageAmount Data
        {
            get { return UsageAmount.Low; }
        }

        public UsageAmount Memory
        {
            get { return UsageAmount.Minimal; }
        }

        public UsageAmount CPU
        {
            get { return UsageAmount.Minimal; }
        }

        public UsageAmount Battery
        {
            get { return UsageAmount.Minimal; }
        }

        public UsageAmount Storage
        {
            get { return UsageAmount.None; }
        }

        #endregion

        #region Private Methods

        private void DeleteStatusClicked(object sender, EventArgs e)
        {
            TaggedMenuItem item = sender as TaggedMenuItem;
            
            // The sender is cast with as, so the handler depends on being attached only to
            // TaggedMenuItem instances built in the Items overloads.
            long statusId = item.TypedTag<long>(kStatusTag);

            IUserInfo userInfo = fResolver.Resolve<IUserInfo>();

            ICommandQueue queue = fResolver.Resolve<ICommandQueue>();
            
            // StatusDestroy takes the status id before the token and secret, while
            // DirectMessageDestroy below takes it last. The deletion runs later through the queue,
            // and StatusDeletedSuccess is given as the callback.
            queue.Queue(new StatusDestroy(fResolver, statusId, userInfo.OAuthToken, userInfo.OAuthSecret), 0,
                StatusDeletedSuccess);
        }

        private void DeleteMessageClicked(object sender, EventArgs e)
        {
            TaggedMenuItem item = sender as TaggedMenuItem;

            long messageId = item.TypedTag<long>(kMessageTag);

            IUserInfo userInfo = fResolver.Resolve<IUserInfo>();

            ICommandQueue queue = fResolver.Resolve<ICommandQueue>();

            queue.Queue(new DirectMessageDestroy(fResolver, userInfo.OAuthToken, userInfo.OAuthSecret, messageId), 0,
                DirectMessageDeletedSuccess);
        }

        /// <summary>
        /// Called back by the queue with the status returned by the destroy command, and passes it
        /// to the event sink.
        /// </summary>
        private void StatusDeletedSuccess(ICommand<IStatus> command, int data, IStatus result)
        {
            fResolver.Resolve<IEventSink>().OnStatusDeleted(result);
        }

        /// <summary>
        /// Same as StatusDeletedSuccess but for Direct Messages, passing the returned message to
        /// the sink's deletion event.
        /// </summary>
        void DirectMessageDeletedSuccess(ICommand<IDirectMessage> command, int data, IDirectMessage message)
        {
            fResolver.Resolve<IEventSink>().OnDirectMessageDeleted(message);
        }

        #endregion
    }
}
