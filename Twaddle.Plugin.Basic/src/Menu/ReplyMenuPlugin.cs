/*
 * Adds a "Reply..." entry to menus shown for tweets. Only the IStatus overload builds an item;
 * each other overload returns null. The item carries the status itself as a tag. When it is
 * clicked, ReplyClick takes the status back out, resolves the post form from the resolver stored
 * by Init and shows the form for that status. Init must therefore run before any item is clicked.
 */
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.Menu
{
    public class ReplyMenuPlugin : IMenuPlugin
    {
        /// <summary>
        /// Tag key shared by Items(IStatus) and ReplyClick.
        /// </summary>
        private const string kStatus = "Status";

        /// <summary>
        /// Stored by Init and used only when an item is clicked.
        /// </summary>
        private IDependencyResolver fResolver;

        #region IMenuPlugin Members

        public void Init(IDependencyResolver resolver)
        {
            fResolver = resolver;
        }

        public MenuLocation DefaultLocation
        {
            // Offered in both menu locations, unlike the context-only clipboard and URL plugins.
            get { return MenuLocation.Both; }
        }

        /// <summary>
        /// Replies need a status, so plain text, users, Direct Messages and pending items get no
        /// entry.
        /// </summary>
        public System.Collections.Generic.ICollection<IMenuItemInfo> Items(string text)
        {
            return null;
        }

        public System.Collections.Generic.ICollection<IMenuItemInfo> Items(IStatus status)
        {
            System.Collections.Generic.List<IMenuItemInfo> items = new System.Collections.Generic.List<IMenuItemInfo>();
            // The label is passed to the constructor here, unlike the other menu plugins, which
            // set Text afterwards.
            TaggedMenuItem tItem = new TaggedMenuItem("Reply...");
            tItem.Click += ReplyClick;
            // The status object itself is stored, so the reply goes to the exact instance the menu
            // was built for.
            tItem.SetTag(kStatus, status);
            items.Add(new MenuItemInfo(MenuCategory.Tweet, tItem));
            return items;
        }

        public System.Collections.Generic.ICollection<IMenuItemInfo> Items(IUser user)
        {
            return null;
        }

        public System.Collections.Generic.ICollection<IMenuItemInfo> Items(IDirectMessage message)
        {
            return null;
        }

        public System.Collections.Generic.ICollection<IMenuItemInfo> Items(IPendingTweet pending)
        {
            return null;
        }

        public System.Collections.Generic.ICollection<IMenuItemInfo> Items(IPendingDirectMessage pending)
        {
            return null;
        }

        public string Id
        {
            get { return "Twaddle.Plugin.Basic.Menu.ReplyMenuPlugin"; }
        }

        public string Name
        {
            get { return "Reply"; }
        }

        public string Description
        {
            get { return "Reply to tweets"; }
        }

        /// <summary>
        /// Returns null instead of a configuration object.
        /// </summary>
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

        /// <summary>
        /// Runs on click and relies on the tag set in Items(IStatus).
        /// </summary>
        private void ReplyClick(object sender, System.EventArgs e)
        {
            TaggedMenuItem tItem = sender as TaggedMenuItem;
            IStatus status = tItem.TypedTag<IStatus>(kStatus);
            // The post form is resolved on each click, not kept by the plugin.
            IPostForm postForm = fResolver.Resolve<IPostForm>();
            postForm.Show(status);
        }
    }
}
