/*
 * Adds a "Block / Unblock" item to the menus for users, statuses and direct messages, and runs a
 * two-step network flow when it is clicked. The item carries the target user as a tag. A click
 * queues a BlockExists check, and its success callback asks for confirmation and then queues
 * either BlockDestroy or BlockCreate. The results of those commands go to the event sink as
 * unblocked or blocked events, while a failed or throwing check is only logged. Every service is
 * resolved through the resolver stored by Init, so Init must run before any Items call or click.
 */
namespace Twaddle.Plugin.Basic.Menu
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Twaddle.Common.UI.MessageBox;
    using Twaddle.Interface;
    using Twaddle.Interface.Twitter;
    using Twaddle.Plugin.Basic.Menu.Commands;

    public class BlockUserMenuPlugin : IMenuPlugin, IPlugin
    {
        /// <summary>
        /// Tag key under which AddItems stores the target user and the click handlers read it back;
        /// both sides must use the same key.
        /// </summary>
        private const string kUser = "User";
        private const string kBlocked = "Blocked";

        /// <summary>
        /// Assigned by Init; the other methods resolve the command queue, user info, logger,
        /// message box and event sink through it on each use.
        /// </summary>
        private IDependencyResolver fResolver;

        #region IMenuPlugin Members

        /// <summary>
        /// Asks the host to place this plugin's items on the soft-key menu unless configured
        /// otherwise.
        /// </summary>
        public MenuLocation DefaultLocation 
        {
            get { return MenuLocation.SoftKey; } 
        }

        public void Init(IDependencyResolver resolver)
        {
            fResolver = resolver;
        }

        /// <summary>
        /// Plain text gets no block item, and neither do pending tweets or pending direct messages;
        /// these overloads return null rather than an empty collection.
        /// </summary>
        public ICollection<IMenuItemInfo> Items(string text)
        {
            return null;
        }

        /// <summary>
        /// For a status the target is its author, and for a direct message the target is its
        /// sender; all three overloads go through AddItems, which also handles a null user.
        /// </summary>
        public ICollection<IMenuItemInfo> Items(IStatus status)
        {
            return AddItems(status.User);
        }

        public ICollection<IMenuItemInfo> Items(IUser user)
        {
            return AddItems(user);
        }

        public ICollection<IMenuItemInfo> Items(IDirectMessage message)
        {
            return AddItems(message.Sender);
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
            get { return "Twaddle.Plugin.Basic.Menu.BlockUserMenuPlugin"; }
        }

        public string Name
        {
            get { return "Block / Unblock users"; }
        }

        public string Description
        {
            get { return "Allows blocking and unblocking of users"; }
        }

        public IPluginConfiguration Configuration(IAppSettings settings)
        {
            return null;
        }

        /// <summary>
        /// Self-reported resource estimates: a toggle makes one request to check the block and, if
        /// confirmed, a second one to change it.
        /// </summary>
        public UsageAmount Data
        {
            get { return UsageAmount.Medium; }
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

        /// <summary>
        /// Click handler for the toggle item. It reads the tagged user and queues BlockExists with
        /// the signed-in account's OAuth token and secret, passing the target user as state that
        /// comes back to BlockExistsSuccess, BlockExistsFail or BlockExistsException.
        /// </summary>
        private void MenuClickToggleBlock(object sender, System.EventArgs e)
        {
            var menuItem = sender as TaggedMenuItem;

            var commandQueue = fResolver.Resolve<ICommandQueue>();
            var userInfo = fResolver.Resolve<IUserInfo>();

            var targetUser = menuItem.TypedTag<IUser>(kUser);

            commandQueue.Queue<bool, IUser>(new BlockExists(fResolver, targetUser.Id, userInfo.OAuthToken, userInfo.OAuthSecret),
                targetUser,
                BlockExistsSuccess, BlockExistsFail, BlockExistsException);
        }

        private void MenuClickBlockUser(object sender, System.EventArgs e)
        {
            var menuItem = sender as TaggedMenuItem;
            var userInfo = fResolver.Resolve<IUserInfo>();

            var targetUser = menuItem.TypedTag<IUser>(kUser);

            fResolver.Resolve<ICommandQueue>().Queue<IUserWithStatus, long>(
                new BlockCreate(fResolver, targetUser.Id, userInfo.OAuthToken, userInfo.OAuthSecret),
                targetUser.Id,
                UserBlocked
               );
        }

        /// <summary>
        /// Returns an empty list, not null, when the user is null or is the signed-in account; for
        /// example, a status written by the current user offers no block item.
        /// </summary>
        private ICollection<IMenuItemInfo> AddItems(IUser user)
        {
            List<IMenuItemInfo> items = new List<IMenuItemInfo>();

            // The null test comes first, so user.Id is never read on a null user.
            if ((user != null) && (user.Id != fResolver.Resolve<IUserInfo>().Id))
            {
                TaggedMenuItem menuItem = new TaggedMenuItem(string.Format("Block / Unblock {0}...", user.ScreenName));
                menuItem.SetTag<IUser>(kUser, user);

                var info = new MenuItemInfo(MenuCategory.User, menuItem);
                // The user is recovered from the tag rather than captured, so this one handler
                // method serves every item.
                info.MenuItem.Click += new System.EventHandler(this.MenuClickToggleBlock);
                items.Add(info);
            }

            return items;
        }

        /// <summary>
        /// Success callback of BlockExists, where blocked is true if a block already exists. With
        /// blocked = true the prompt reads "Are you sure you wish to unblock ...?" and Yes queues
        /// BlockDestroy; with false it drops "un" and Yes queues BlockCreate.
        /// </summary>
        private void BlockExistsSuccess(ICommand<bool> command, IUser user, bool blocked)
        {
            var userInfo = fResolver.Resolve<IUserInfo>();

            // The message box is disposed when the using block ends, after Show has returned and
            // any command is queued.
            using (var messageBox = fResolver.Resolve<IMessageBox>())
            {
                IMessageBoxButton yesButton = new StringButton("Yes", new System.Drawing.Font(System.Drawing.FontFamily.GenericSerif, 10, System.Drawing.FontStyle.Bold), "Yes");
                IMessageBoxButton noButton = new StringButton("No", new System.Drawing.Font(System.Drawing.FontFamily.GenericSerif, 10, System.Drawing.FontStyle.Regular), "No");
                string result = messageBox.Show("Block User?", string.Format("Are you sure you wish to {0}block {1}?", blocked ? "un" : string.Empty, user.ScreenName), new IMessageBoxButton[] { yesButton, noButton });
                // Show's result is compared with the Yes button's Id; any other answer, including
                // No, ends without queuing anything.
                if (result == yesButton.Id)
                {
                    if (blocked)
                    {
                        // Now actually unblock the user
                        fResolver.Resolve<ICommandQueue>().Queue<IUserWithStatus, long>(new BlockDestroy(fResolver, user.Id, userInfo.OAuthToken, userInfo.OAuthSecret),
                            user.Id,
                            UserUnblocked);
                    }
                    else
                    {
                        // Now actually block the user
                        fResolver.Resolve<ICommandQueue>().Queue<IUserWithStatus, long>(new BlockCreate(fResolver, user.Id, userInfo.OAuthToken, userInfo.OAuthSecret),
                            user.Id,
                            UserBlocked);
                    }
                }
            }            
        }

        /// <summary>
        /// The fail and exception callbacks only log the user id; no block change is queued and
        /// nothing is shown on screen.
        /// </summary>
        private void BlockExistsFail(ICommand<bool> command, IUser user)
        {
            fResolver.Resolve<ILogger>().WriteMessage("Unable to determine block status of user {0}", user.Id);
        }

        private void BlockExistsException(ICommand<bool> command, IUser user, System.Exception ex)
        {
            fResolver.Resolve<ILogger>().WriteException(ex, "Exception when determining block status of user {0}", user.Id);
        }

        /// <summary>
        /// Passes the user returned by BlockCreate on to the event sink as a blocked event.
        /// </summary>
        private void UserBlocked(ICommand<IUserWithStatus> command, long userId, IUserWithStatus blocked)
        {
            fResolver.Resolve<IEventSink>().OnUserBlocked(blocked);
        }

        /// <summary>
        /// Passes the user returned by BlockDestroy on to the event sink as an unblocked event.
        /// </summary>
        private void UserUnblocked(ICommand<IUserWithStatus> command, long userId, IUserWithStatus unblocked)
        {
            fResolver.Resolve<IEventSink>().OnUserUnblocked(unblocked);
        }
    }
}
