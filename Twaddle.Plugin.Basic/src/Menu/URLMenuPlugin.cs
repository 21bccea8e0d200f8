/*
 * Builds context-menu entries for every URL found in text, tweets, Direct Messages and pending
 * items. ExtractURLs matches the text against Text.URLRegEx. Each match produces two tagged items:
 * one to open the URL and one to copy it. At click time, OpenUrlClick and CopyUrlClick read the
 * URL back from the tag. Users get null, and text without URLs gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Twaddle.Common.Utilities;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.Menu
{
    public class URLMenuPlugin : IMenuPlugin
    {
        /// <summary>
        /// Tag key shared by ExtractURLs and both click handlers.
        /// </summary>
        private const string kTagUrl = "URL";

        /// <summary>
        /// Stored by Init but not read anywhere in this class.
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

        public ICollection<IMenuItemInfo> Items(string text)
        {
            return ExtractURLs(text);
        }

        /// <summary>
        /// The tweet's text comes from ExtensionMethods.Text, the same source the clipboard plugin
        /// copies from.
        /// </summary>
        public ICollection<IMenuItemInfo> Items(IStatus status)
        {
            return ExtractURLs(ExtensionMethods.Text(status));
        }

        /// <summary>
        /// Returns null, not an empty list, so users get no URL entries.
        /// </summary>
        public ICollection<IMenuItemInfo> Items(IUser user)
        {
            return null;
        }

        public ICollection<IMenuItemInfo> Items(IDirectMessage message)
        {
            return ExtractURLs(message.Text);
        }

        public ICollection<IMenuItemInfo> Items(IPendingTweet pending)
        {
            return ExtractURLs(pending.Content);
        }

        public ICollection<IMenuItemInfo> Items(IPendingDirectMessage pending)
        {
            return ExtractURLs(pending.Content);
        }

        public string Id
        {
            get { return "Twaddle.Plugin.Basic.Menu.URLMenuPlugin"; }
        }

        public string Name
        {
            get { return "Copy / Open URLs"; }
        }

        public string Description
        {
            get { return "Open URLs in your default browser. Also provides the facility to copy URLs to the clipboard"; }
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

        /// <summary>
        /// Text must not be null, because Regex.IsMatch throws ArgumentNullException on null input.
        /// </summary>
        private ICollection<IMenuItemInfo> ExtractURLs(string text)
        {
            List<IMenuItemInfo> lItems = new List<IMenuItemInfo>();
            Regex lRegEx = Text.URLRegEx;

            // With no match the list stays empty and is still returned, never null.
            if (lRegEx.IsMatch(text))
            {
                MatchCollection lMatches = lRegEx.Matches(text);
                // Example: text with two URLs gives four items in the order Open 1, Copy 1, Open
                // 2, Copy 2. A URL that appears twice produces its pair twice.
                foreach (Match lMatch in lMatches)
                {
                    // build a menu item to open the URL
                    string lURL = lMatch.Value;
                    TaggedMenuItem lOpenItem = new TaggedMenuItem();
                    lOpenItem.Text = string.Format("Open {0}", lURL);
                    // The URL is stored on the item so the handler needs neither the match nor the
                    // source text.
                    lOpenItem.SetTag<string>(kTagUrl, lURL);
                    lOpenItem.Click += new EventHandler(OpenUrlClick);
                    // Open and Copy go into different categories, URL and Clipboard, so the host
                    // can place them apart.
                    lItems.Add(new MenuItemInfo(MenuCategory.URL, lOpenItem));

                    // build a menu item to copy the URL to the clipboard
                    TaggedMenuItem lCopyItem = new TaggedMenuItem();
                    lCopyItem.Text = string.Format("Copy {0}", lURL);
                    lCopyItem.SetTag<string>(kTagUrl, lURL);
                    lCopyItem.Click += new EventHandler(CopyUrlClick);
                    lItems.Add(new MenuItemInfo(MenuCategory.Clipboard, lCopyItem));
                }
            }
            return lItems;
        }

        private void OpenUrlClick(object sender, EventArgs e)
        {
            TaggedMenuItem lItem = sender as TaggedMenuItem;
            // Opens the URL with the system default handler (xdg-open here: Mono's shell execute
            // does not hand a URL on).
            Process.Start("xdg-open", lItem.TypedTag<string>(kTagUrl));
        }

        /// <summary>
        /// Puts the tagged URL on the clipboard, the same way ClipboardMenuPlugin copies text.
        /// </summary>
        private void CopyUrlClick(object sender, EventArgs e)
        {
            TaggedMenuItem lItem = sender as TaggedMenuItem;
            Clipboard.SetDataObject(lItem.TypedTag<string>(kTagUrl));
        }
    }
}
