/*
 * Adds a "Copy" entry to context menus for free text, tweets, Direct Messages and pending tweets
 * or messages. Each Items overload builds one TaggedMenuItem, stores the text to copy under
 * kDataItem and wires it to TextCopyClick. At click time, TextCopyClick reads that tag back and
 * places the string on the clipboard. Users get no item, because that overload returns null.
 */
using System;
using System.Windows.Forms;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.Menu
{
    public class ClipboardMenuPlugin : IMenuPlugin
    {
        /// <summary>
        /// Tag key shared by SetTag when items are built and TypedTag in the click handler; both
        /// sides must use the same key.
        /// </summary>
        private const string kDataItem = "Data";

        /// <summary>
        /// Set by Init; nothing else in this class reads it.
        /// </summary>
        private IDependencyResolver fResolver;

        #region IMenuPlugin Members

        public MenuLocation DefaultLocation
        {
            get { return MenuLocation.Context; }
        }

        public void Init(IDependencyResolver resolver)
        {
            fResolver = resolver;
        }

        /// <summary>
        /// The given text is stored as it is, so the copy reproduces exactly what the caller passed
        /// in.
        /// </summary>
        public System.Collections.Generic.ICollection<IMenuItemInfo> Items(string text)
        {
            System.Collections.Generic.List<IMenuItemInfo> items = new System.Collections.Generic.List<IMenuItemInfo>();

            // The text is captured when the menu is built, so the click handler needs no reference
            // to the source object.
            TaggedMenuItem uItem = new TaggedMenuItem();
            uItem.SetTag(kDataItem, text);
            uItem.Text = "Copy";
            uItem.Click += new EventHandler(TextCopyClick);
            items.Add(new MenuItemInfo(MenuCategory.Clipboard, uItem));

            return items;
        }

        public System.Collections.Generic.ICollection<IMenuItemInfo> Items(IStatus status)
        {
            System.Collections.Generic.List<IMenuItemInfo> items = new System.Collections.Generic.List<IMenuItemInfo>();

            TaggedMenuItem uItem = new TaggedMenuItem();
            // The tweet's text is taken through ExtensionMethods.Text rather than a property on
            // the status.
            uItem.SetTag(kDataItem, ExtensionMethods.Text(status));
            uItem.Text = "Copy";
            uItem.Click += new EventHandler(TextCopyClick);
            items.Add(new MenuItemInfo(MenuCategory.Clipboard, uItem));

            return items;
        }

        /// <summary>
        /// Returns null, not an empty list, so users get no copy entry.
        /// </summary>
        public System.Collections.Generic.ICollection<IMenuItemInfo> Items(IUser user)
        {
            return null;
        }

        public System.Collections.Generic.ICollection<IMenuItemInfo> Items(IDirectMessage message)
        {
            System.Collections.Generic.List<IMenuItemInfo> items = new System.Collections.Generic.List<IMenuItemInfo>();

            TaggedMenuItem uItem = new TaggedMenuItem();
            // The message must not be null, because its Text is read here while the menu is built.
            uItem.SetTag(kDataItem, message.Text);
            uItem.Text = "Copy";
            uItem.Click += new EventHandler(TextCopyClick);
            items.Add(new MenuItemInfo(MenuCategory.Clipboard, uItem));

            return items;
        }

        public System.Collections.Generic.ICollection<IMenuItemInfo> Items(IPendingTweet pending)
        {
            System.Collections.Generic.List<IMenuItemInfo> items = new System.Collections.Generic.List<IMenuItemInfo>();

            TaggedMenuItem uItem = new TaggedMenuItem();
            // The pending tweet's Content, not yet sent, is what gets copied.
            uItem.SetTag(kDataItem, pending.Content);
            uItem.Text = "Copy";
            uItem.Click += new EventHandler(TextCopyClick);
            items.Add(new MenuItemInfo(MenuCategory.Clipboard, uItem));

            return items;
        }

        public System.Collections.Generic.ICollection<IMenuItemInfo> Items(IPendingDirectMessage pending)
        {
            System.Collections.Generic.List<IMenuItemInfo> items = new System.Collections.Generic.List<IMenuItemInfo>();

            TaggedMenuItem uItem = new TaggedMenuItem();
            // Same as the pending tweet case, using the pending Direct Message's Content.
            uItem.SetTag(kDataItem, pending.Content);
            uItem.Text = "Copy";
            uItem.Click += new EventHandler(TextCopyClick);
            items.Add(new MenuItemInfo(MenuCategory.Clipboard, uItem));

            return items;
        }

        public string Id
        {
            get { return "Twaddle.Plugin.Basic.Menu.ClipboardMenuPlugin"; }
        }

        public string Name
        {
            get { return "Copy content"; }
        }

        public string Description
        {
            get { return "Copy text, tweets and Direct Messages"; }
        }

        public IPluginConfiguration Configuration(IAppSettings settings)
        {
            return null;
        }

        /// <summary>
        /// The usage ratings are constants: no data or storage use, low memory, CPU and battery.
        /// </summary>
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
        /// Expects the sender to be a TaggedMenuItem built by one of the Items overloads, with a
        /// string under kDataItem.
        /// </summary>
        private void TextCopyClick(object sender, EventArgs e)
        {
            TaggedMenuItem lItem = sender as TaggedMenuItem;
            // Clipboard.SetDataObject must run on the UI thread, which is where WinForms raises
            // Click.
            Clipboard.SetDataObject(lItem.TypedTag<string>(kDataItem));
        }
    }
}
