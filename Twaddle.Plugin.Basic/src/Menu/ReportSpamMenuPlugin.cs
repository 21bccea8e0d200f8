/*
 * Adds a "report for spam" entry to the menus for statuses, users and direct messages, and reports
 * and blocks the chosen user after the user confirms. Init stores the resolver, and every later
 * step reads it, so Init must run before any Items call or click. The Items overloads that take a
 * status, user or message all funnel into AddSpamItem, which stores the user on the menu item. On
 * click, ReportForSpamClicked reads that user back, asks for confirmation, and queues a ReportSpam
 * command. Its success callback then raises a user-reported event on the event sink.
 */
using System;
using System.Collections.Generic;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Plugin.Basic.Menu.Commands;
using Twaddle.Common.UI.MessageBox;
using System.Drawing;

namespace Twaddle.Plugin.Basic.Menu
{
    public class ReportSpamMenuPlugin: IMenuPlugin
    {
        #region Implementation
        /// <summary>
        /// The key under which the target user is stored on the menu item and read back in the
        /// click handler; both sides must use this same key.
        /// </summary>
        private const string kTagUser = "User";

        /// <summary>
        /// Stays null until Init is called.
        /// </summary>
        private IDependencyResolver fResolver;
        #endregion

        #region IMenuPlugin Members

        public void Init(IDependencyResolver resolver)
        {
            this.fResolver = resolver;
        }

        public MenuLocation DefaultLocation
        {
            get { return MenuLocation.SoftKey; }
        }

        /// <summary>
        /// Text, pending tweets and pending direct messages get no item, signalled by null rather
        /// than an empty collection.
        /// </summary>
        public ICollection<IMenuItemInfo> Items(string text) { return null; }

        /// <summary>
        /// A status is offered for reporting through its author; a null User yields no item.
        /// </summary>
        public ICollection<IMenuItemInfo> Items(IStatus status)
        {
            return AddSpamItem(status.User);
        }

        public ICollection<IMenuItemInfo> Items(IUser user)
        {
            return AddSpamItem(user);
        }

        /// <summary>
        /// For a direct message, the sender is the one offered for reporting.
        /// </summary>
        public ICollection<IMenuItemInfo> Items(IDirectMessage message)
        {
            return AddSpamItem(message.Sender);
        }

        public ICollection<IMenuItemInfo> Items(IPendingTweet pending) { return null; }

        public ICollection<IMenuItemInfo> Items(IPendingDirectMessage pending) { return null; }

        #endregion

        #region IPlugin Members

        public string Id
        {
            get { return "Twaddle.Plugin.Basic.Menu.ReportSpamMenuPlugin"; }
        }

        public string Name
        {
            get { return "Report Spam"; }
        }

        public string Description
        {
            get { return "Reports a user for spam and blocks the user"; }
        }

        public IPluginConfiguration Configuration(IAppSettings settings)
        {
            return null;
        }

        public UsageAmount Data
        {
            get { return UsageAmount.Medium; }
        }

        public UsageAmount Memory
        {
            get { return UsageAmount.Medium; }
        }

        public UsageAmount CPU
        {
            get { return UsageAmount.Medium; }
        }

        public UsageAmount Battery
        {
            get { return UsageAmount.Medium; }
        }

        public UsageAmount Storage
        {
            get { return UsageAmount.None; }
        }

        #endregion

        #region Creation
        /// <summary>
        /// Returns null when no item applies, otherwise a one-element list. For example, if the
        /// user's Id equals the Id of the resolved IUserInfo, the result is null, so there is no
        /// entry for reporting that user.
        /// </summary>
        private ICollection<IMenuItemInfo> AddSpamItem(IUser user)
        {
            List<IMenuItemInfo> items = null;
            if (user != null && fResolver.Resolve<IUserInfo>().Id != user.Id)
            {
                items = new List<IMenuItemInfo>(1);
                TaggedMenuItem menu = new TaggedMenuItem(String.Format("Report {0} for spam...", user.ScreenName));
                // Storing the user on the item lets the single shared handler know which user was
                // picked.
                menu.SetTag(kTagUser, user);
                menu.Click += new EventHandler(ReportForSpamClicked);
                items.Add(new MenuItemInfo(MenuCategory.User, menu));
            }

            return items;
        }

        #endregion

        #region Event Handlers
        void ReportForSpamClicked(object sender, EventArgs e)
        {
            // The handler expects the sender to be the TaggedMenuItem built in AddSpamItem.
            TaggedMenuItem menu = sender as TaggedMenuItem;
            IUser user = menu.TypedTag<IUser>(kTagUser);
            // The using block disposes the message box once the answer has been read.
            using (IMessageBox msgBox = fResolver.Resolve<IMessageBox>())
            {
                IMessageBoxButton yesButton = new StringButton(
                    "Yes",
                    new Font(FontFamily.GenericSerif, 10, FontStyle.Bold),
                    "Yes");
                IMessageBoxButton noButton = new StringButton(
                    "No",
                    new Font(FontFamily.GenericSerif, 10, FontStyle.Regular),
                    "No");

                string result = msgBox.Show(
                    String.Format("Report Spam", user.ScreenName),
                    String.Format("Are you sure you wish to block and report {0} for spam?", user.ScreenName),
                    new IMessageBoxButton[] { yesButton, noButton });

                // Show returns the Id of the pressed button; any other result, including No,
                // leaves nothing queued.
                if (result == yesButton.Id)
                {
                    // The report is queued rather than run here; the user is passed as data and
                    // comes back as the second argument of ReportSpamSuccess.
                    this.fResolver.Resolve<ICommandQueue>()
                        .Queue(
                            new ReportSpam(this.fResolver, user.Id),
                            user,
                            new SuccessDelegate<IUserWithStatus, IUser>(this.ReportSpamSuccess));
                }
            }
        }

        /// <summary>
        /// Forwards the user returned by the command, not the queued data, to the event sink.
        /// </summary>
        void ReportSpamSuccess(ICommand<IUserWithStatus> command, IUser data, IUserWithStatus user)
        {
            this.fResolver.Resolve<IEventSink>().OnUserReportedForSpam(user);
        }


        #endregion

    }
}
