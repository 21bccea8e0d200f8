/*
 * A post form control that shows an editor for a new update, a reply or a retweet.
 * Init(replyStatus, initialContent) picks the window title and starting text. When replying, it
 * also builds one list item for the status being answered, together with a context-menu creator,
 * and then hands both to the inherited Init overload. Init(pending) looks the reply target up in
 * the status cache and reuses the first overload. Submitted copies the edited text back into the
 * pending tweet.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Twaddle.Common.UI;
using Twaddle.Common.Utilities;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.UI.MiniDI;

namespace Twaddle.UI.Controls
{

    public class PostFormControlWrapper : BaseUpdateControl, IPostFormControl
    {
        #region IPostFormControl Members

        public PostFormControlWrapper(IDependencyResolver resolver)
            : base(resolver)
        { }

        /// <summary>
        /// The control itself is the form content handed to the host.
        /// </summary>
        public Control PostFormControl
        { get { return this; } }

        public string DisplayName
        { get { return "Post"; } }

        public ICollection<MenuItem> RightSoftKeyMenuItems()
        {
            return new List<MenuItem>();
        }

        public IDisposableImage Icon
        {
            get
            {
                // The factory comes from the static container rather than the injected Resolver,
                // and it is disposed when the getter returns, after the image has been created.
                using (IImageFactory factory = MiniDI.Container.Resolver.Resolve<IImageFactory>())
                {
                    return factory.TransparentImage(@"IconBar\post.png", PathBase.ApplicationWorkingDirectory);
                }
            }
        }

        public void Init(IStatus replyStatus, string initialContent)
        {
            List<IStatusListControlItem> items = new List<IStatusListControlItem>();

            string autoInsertedText = string.Empty;
            if (replyStatus != null)
            {
                IUser user = replyStatus.User;
                string text = Common.Utilities.Text.ReplaceHTMLEntities(
                    Status.Text(replyStatus));

                Text = string.Format("Twaddle: Reply to {0}",
                    user.ScreenName);
                // Empty initial content means a reply, titled "Reply to bob" with text "@bob: "
                // for screen name bob; any supplied content retitles it as a retweet and keeps
                // that content as the text.
                if (string.IsNullOrEmpty(initialContent))
                {
                    autoInsertedText = string.Format("@{0}: ", user.ScreenName);
                }
                else
                {
                    Text = string.Format("Twaddle: ReTweet {0}", user.ScreenName);
                    autoInsertedText = initialContent;
                }

                // This control serves as the font repository, icon repository and scale source for
                // the item.
                Common.UI.StatusListControlItem item = new Common.UI.StatusListControlItem(
                    this,   // font repository
                    this,   // icon repository.
                    this,   // gui scale info
                    user.Id,    // THIS IS THE USER ID, NOT STATUS ID.  Should only be used for icon.
                    user.ScreenName, // title (screen name)
                    text, // subtitle (status)
                    replyStatus.CreatedAt, // time
                    Status.DetermineAttributes(replyStatus));   // attributes
                // The Tag carries the status id and time; StatusMenuCreator.Generate reads its Key
                // to fetch the status again.
                item.Tag = new StatusListControlItemInfo(replyStatus.Id,
                    replyStatus.CreatedAt);

                // A menu creator is installed only on the reply path; a plain update keeps
                // whatever MenuCreator was already set.
                MenuCreator = new StatusMenuCreator(Resolver,
                    MenuLocation.Context);
                items.Add(item);
            }
            else
            {
                Text = "Twaddle: Update";
            }

            // if they didn't provide an initial content, use the autoinserted.
            if (string.IsNullOrEmpty(initialContent)) { initialContent = autoInsertedText; }


            // The array holds the single reply item, or is empty for a plain update.
            Init(initialContent, items.ToArray());
        }

        public void Init(IPendingTweet pending)
        {
            IStatus inReplyToStatus = null;
            if (pending.InReplyToId.HasValue)
            {
                // Without InReplyToId the pending tweet is treated as a plain update, because a
                // null status takes the non-reply branch.
                inReplyToStatus = Resolver.Resolve<ICache<long, IStatus>>().Fetch(pending.InReplyToId.Value);
            }
            Init(inReplyToStatus, pending.Content);
        }

        public void Activated()
        {
            txtContent.Focus();
        }

        public void Deactivated()
        { }

        public void Submitted(IPendingTweet pending)
        {
            // Only the content is written back; the reply id on the pending tweet is left as it
            // was.
            pending.Content = txtContent.Text;
        }
        #endregion

        /// <summary>
        /// Builds context menus for status items by reloading the status from the cache with the id
        /// held in each item's Tag.
        /// </summary>
        private class StatusMenuCreator : IStatusListControlMenuCreator
        {
            private IDependencyResolver fResolver;
            private MenuLocation fLocation;

            public StatusMenuCreator(IDependencyResolver resolver, MenuLocation location)
            {
                fResolver = resolver;
                fLocation = location;
            }

            #region IStatusListControlMenuCreator Members

            public ICollection<MenuItem> Generate(IStatusListControl parent, IStatusListControlItem item)
            {
                Common.UI.StatusListControlItem typed = item
                    as Common.UI.StatusListControlItem;

                // The item is cast to the concrete list item so that its Tag key, the status id
                // set in Init, can be used for the cache lookup.
                IStatus status = fResolver.Resolve<ICache<long, IStatus>>().Fetch(
                    typed.Tag.Key);

                IMenuItemFactory factory = fResolver.Resolve<IMenuItemFactory>();
                // The menu item factory decides the entries from the menu location and the fetched
                // status.
                return factory.Items(fLocation, status);
            }

            #endregion
        }
    }
}
